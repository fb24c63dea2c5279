/*
 * Defines an access level, stored as a row of the access_levels table, and the shapes used to read
 * it back. AccessLevel holds the stored columns and navigation collections to access points,
 * identifiers, departments, people and biometrics, along with their link rows. LevelOutput carries
 * the fields a query returns, and LevelFieldsInclude says which related data to fill in.
 * LevelFilterOptions bundles those flags with paging, sorting and filtering values.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models
{
    [Table("access_levels")]
    class AccessLevel
    {
        [Column("id")]
        public Guid Id { get; set; }

        [Column("serial_id")]
        public int SerialId { get; set; }

        [Column("name")]
        public string Name { get; set; } = "";

        [Column("created_at")]
        public DateTime CreatedAt { get; set; }

        [Column("updated_at")]
        public DateTime UpdatedAt { get; set; }



        /// <summary>
        /// Kept as raw text in a json-typed column and may be null; it is separate from the typed
        /// ExtendedParams collection below.
        /// </summary>
        [Column("extended_params", TypeName = "json")]
        public string? Parameters { get; set; }
        



        public ICollection<AccessPoint> AccessPoints { get; set; } = [];

        public ICollection<Identifier> Identifiers { get; set; } = [];

        public ICollection<Department> Departments { get; set; } = [];

        public ICollection<Person> People { get; set; } = [];

        public ICollection<DepartmentLevel> DepartmentLevels { get; set; } = [];

        public ICollection<PersonLevel> PersonAccessLevels { get; set; } = [];

        public ICollection<IdentifierLevel> IdentifiersLevels { get; set; } = [];

        public ICollection<LevelProperty> ExtendedParams { get; set; } = [];

        /// <summary>
        /// Get-only, so the collection created here stays for the object's lifetime and can be
        /// added to but not replaced.
        /// </summary>
        public ICollection<Biometric> Biometrics { get; } = [];

        public ICollection<BiometricLevel> BiometricsLevels { get; } = [];
    }

    /// <summary>
    /// Empty use for queries that will have it only partially filled for querying
    /// </summary>
    public record LevelOutput
    {
        public Guid Id { get; init; }
        
        public int SerialId { get; init; } = 0;
        public string Name { get; init; } = "";
        public AccessPointOutput[] AccessPoints { get; init; } = [];
        public EntryPropertyOutput[] ExtendedParams { get; init; } = [];
        public DateTime CreatedAt { get; init; }
        public DateTime UpdatedAt { get; init; }
    }

    public record struct LevelFieldsInclude
    {
        /// <summary>
        /// A default(LevelFieldsInclude) also leaves both flags false, so related data is left out
        /// unless asked for.
        /// </summary>
        public bool IncludeAccessPoints { get; set; } = false;
        public bool IncludeExtendedParams { get; set; } = false;

        /// <summary>
        /// Sets both flags together: new LevelFieldsInclude(true) requests access points and
        /// extended params, and false requests neither.
        /// </summary>
        public LevelFieldsInclude(bool includeEverything)
        {
            IncludeAccessPoints = includeEverything;
            IncludeExtendedParams = includeEverything;
        }
    }

    public record struct LevelFilterOptions(LevelFieldsInclude Includes, PageToken Token, Sorting GroupSort, Filter GroupFilter);
}
