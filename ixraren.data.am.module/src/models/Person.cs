/*
 * Maps a row of the people table. It holds identity, blocking and validity-window columns, audit
 * fields and name and contact text. It also holds a required department and collections of access
 * levels, identifiers, biometrics, PIN codes, extended properties and vehicles. Levels reach a
 * person two ways: directly through AccessLevels and PersonAccessLevels, and from the department
 * through the computed InheritedAccessLevels. Neither InheritedAccessLevels nor HasPhoto is
 * stored.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models
{
    [Table("people")]
    class Person
    {
        [Column("id")]
        public Guid Id { get; set; }

        [Column("serial_id")]
        public int SerialId { get; set; }

        /// <summary>
        /// Only stored here; nothing in this class reads it, so InheritedAccessLevels is computed
        /// whatever this flag holds.
        /// </summary>
        [Column("inherit_access_levels")]        
        public bool InheritAccessLevels { get; set; } = false;

        [Column("blocked")]
        public bool Blocked { get; set; } = false;

        [Column("type")]
        public int? Type { get; set; } = null;

        [Column("anti_pass_back")]
        public bool AntiPassBack { get; set; } = false;

        [Column("department_id")]
        public Guid DepartmentId { get; set; }
        [Column("begin_time")]
        public DateTime? BeginTime { get; set; } = null;
        [Column("expired_time")]
        public DateTime? ExpiredTime { get; set; } = null;
        [Column("created_at")]
        public DateTime? CreatedAt { get; set; } = null;
        [Column("updated_at")]
        public DateTime? UpdatedAt { get; set; } = null;
        [Column("who_created")]
        public string? WhoCreated { get; set; } = null;
        [Column("who_changed")]
        public string? WhoChanged { get; set; } = null;

        [Column("external_id")]
        public string? ExternalId { get; set; } = null;

        [Column("personnel_number")]
        public string? PersonnelNumber { get; set; } = null;



        public Photo? Photo { get; set; } = null;
        public ThumbnailPhoto? Thumbnail { get; set; } = null;
        /// <summary>
        /// Declared non-null with null! only to satisfy nullable checks; it stays null until
        /// assigned or loaded, which InheritedAccessLevels guards against.
        /// </summary>
        public Department Department { get; set; } = null!;
        public RegionPersonLink? RegionPersonLink { get; set; } = null;



        [NotMapped]
        public bool HasPhoto { get; set; } = false;
        [NotMapped]
        public ICollection<AccessLevel> InheritedAccessLevels
        {
            // Builds a fresh list of the department's levels on each call, with duplicates by Id
            // removed: levels with Ids A, A, B give two entries, and an absent department gives an
            // empty list. Adding to the result does not change the department.
            get => Department?.AccessLevels.DistinctBy(x => x.Id).ToList() ?? [];
        }

        [Column("name")]
        public string Name { get; set; } = "";
        [Column("surname")]
        public string Surname { get; set; } = "";
        [Column("patronymic")]
        public string Patronymic { get; set; } = "";
        /// <summary>
        /// These nullable contact fields start as empty strings, so a new Person holds "" rather
        /// than null until they are set.
        /// </summary>
        [Column("address")]
        public string? Address { get; set; } = "";
        [Column("phone_number")]
        public string? PhoneNumber { get; set; } = "";
        [Column("email")]
        public string? Email { get; set; } = "";
        [Column("document")]
        public string? Document { get; set; } = "";
        [Column("comment")]
        public string? Comment { get; set; } = "";

        public ICollection<AccessLevel> AccessLevels { get; set; } = [];
        public ICollection<Identifier> Identifiers { get; set; } = [];
        public ICollection<Biometric> Biometrics { get; set; } = [];
        public ICollection<PinCode> PinCodes { get; set; } = [];
        public ICollection<PersonProperty> ExtendedParams { get; set; } = [];
        public ICollection<Vehicle> Vehicles { get; set; } = [];
        public ICollection<PersonLevel> PersonAccessLevels { get; set; } = [];
    }
}
