using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models
{
    /// <summary>
    /// Access point entity representing physical access control points in the building
    /// </summary>
    [Table("access_points")]
    internal class AccessPoint
    {
        /// <summary>
        /// Unique identifier for the access point
        /// </summary>
        [Column("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Serial number of the access point
        /// </summary>
        [Column("serial_id")]
        public int SerialId { get; set; }

        /// <summary>
        /// Display name of the access point
        /// </summary>
        [Column("name")]
        public string Name { get; set; } = "";

        /// <summary>
        /// Hardware unit identifier in the access control system
        /// </summary>
        [Column("unit_uid")]
        public string UnitUid { get; set; } = "";

        /// <summary>
        /// Reference to the timezone of this access point
        /// </summary>
        [Column("timezone_id")]
        public Guid TimezoneId { get; set; }

        /// <summary>
        /// Reference to the access level of this access point
        /// </summary>
        [Column("access_level_id")]
        public Guid AccessLevelId { get; set; }

        /// <summary>
        /// Timestamp when the access point record was created
        /// </summary>
        [Column("created_at")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Timestamp when the access point record was last updated
        /// </summary>
        [Column("updated_at")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Navigation property to the timezone entity
        /// </summary>
        public Timezone Timezone { get; set; }

        /// <summary>
        /// Navigation property to the access level entity
        /// </summary>
        public AccessLevel AccessLevel { get; set; }

        /// <summary>
        /// Extended properties associated with this access point
        /// </summary>
        public ICollection<AccessPointProperty> ExtendedParams { get; set; } = new List<AccessPointProperty>();
    }
}
