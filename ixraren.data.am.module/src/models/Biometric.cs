using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models
{
    /// <summary>
    /// Biometric data entity representing biometric templates for users
    /// </summary>
    [Table("biometrics")]
    internal class Biometric
    {
        /// <summary>
        /// Unique identifier for the biometric record
        /// </summary>
        [Column("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Reference to the person who owns this biometric data
        /// </summary>
        [Column("person_id")]
        public Guid PersonId { get; set; }

        /// <summary>
        /// Name or label for this biometric record
        /// </summary>
        [Column("name")]
        public string Name { get; set; } = "";

        /// <summary>
        /// Biometric constraint level
        /// </summary>
        [Column("biometric_constraints")]
        public int Constraint { get; set; }

        /// <summary>
        /// Biometric index
        /// </summary>
        [Column("biometric_index")]
        public int Index { get; set; }

        /// <summary>
        /// Indicates if the biometric template is blocked
        /// </summary>
        [Column("blocked")]
        public bool? Blocked { get; set; }

        /// <summary>
        /// Indicates if anti-pass-back is enabled for this biometric
        /// </summary>
        [Column("anti_pass_back")]
        public bool? AntiPassBack { get; set; }

        /// <summary>
        /// Start time of the biometric credential validity period
        /// </summary>
        [Column("begin_time")]
        public DateTime? BeginTime { get; set; }

        /// <summary>
        /// Expiration time of the biometric credential
        /// </summary>
        [Column("expired_time")]
        public DateTime? ExpiredTime { get; set; }

        /// <summary>
        /// Biometric driver identifier
        /// </summary>
        [Column("biometric_driver")]
        public string DriverId { get; set; } = "";

        /// <summary>
        /// Indicates whether to inherit access levels from the person record
        /// </summary>
        [Column("inherit_access_levels")]
        public bool InheritAccessLevels { get; set; }

        /// <summary>
        /// Serial number of the biometric record
        /// </summary>
        [Column("serial_id")]
        public int SerialId { get; set; }

        /// <summary>
        /// Binary data containing the biometric template
        /// </summary>
        [Column("blob")]
        public byte[] Blob { get; set; } = [];

        /// <summary>
        /// Timestamp when the record was created
        /// </summary>
        [Column("created_at")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Timestamp when the record was last updated
        /// </summary>
        [Column("updated_at")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Navigation property to the person who owns this biometric data
        /// </summary>
        public Person Person { get; }

        /// <summary>
        /// Collection of access levels directly assigned to this biometric record
        /// </summary>
        public ICollection<AccessLevel> AccessLevels { get; } = new List<AccessLevel>();

        /// <summary>
        /// Collection of biometric access levels associated with this data
        /// </summary>
        public ICollection<BiometricLevel> BiometricLevels { get; } = new List<BiometricLevel>();

        /// <summary>
        /// Distinct access levels of the person and the person's department (not mapped to database)
        /// </summary>
        [NotMapped]
        public ICollection<AccessLevel> InheritedAccessLevels =>
            Person?.AccessLevels.Concat(Person?.Department?.AccessLevels ?? []).DistinctBy(x => x.Id).ToList() ?? [];
    }
}
