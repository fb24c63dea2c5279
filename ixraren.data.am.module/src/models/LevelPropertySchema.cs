/*
 * Maps level_property_schemas, adding the LevelProperty rows linked to each schema.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models
{
    [Table("level_property_schemas")]
    class LevelPropertySchema : PropertySchema
    {
        public ICollection<LevelProperty> ExtendedParams { get; set; } = [];
    }
}
