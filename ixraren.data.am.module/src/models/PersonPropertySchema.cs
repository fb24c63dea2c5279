/*
 * Maps the person_property_schemas table as a PropertySchema subtype whose ExtendedParams
 * collection starts empty, not null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("person_property_schemas")]
internal class PersonPropertySchema : PropertySchema
{
    public ICollection<PersonProperty> ExtendedParams { get; set; } = new List<PersonProperty>();
}
