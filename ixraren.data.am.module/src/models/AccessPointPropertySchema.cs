using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models
{

    /// <summary>
    /// Property schema for access points that allows extending access point functionality through custom properties
    /// </summary>
    [Table("access_point_property_schemas")]
    internal class AccessPointPropertySchema : PropertySchema
    {
        /// <summary>
        /// Collection of access point properties that use this schema
        /// </summary>
        public ICollection<AccessPointProperty> ExtendedParams { get; set; } = new List<AccessPointProperty>();
    }
}
