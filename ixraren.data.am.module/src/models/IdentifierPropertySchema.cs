/*
 * Maps identifier_property_schemas, adding the IdentifierProperty rows linked to each schema.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models
{
    [Table("identifier_property_schemas")]
    class IdentifierPropertySchema : PropertySchema
    {
        public ICollection<IdentifierProperty> ExtendedParams { get; set; } = [];
    }
}
