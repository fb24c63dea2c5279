/*
 * Maps this kind of property schema to its own table, and new instances start with an empty
 * ExtendedParams list.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("timezone_shiftwork_interval_property_schemas")]
internal class TimezoneShiftworkIntervalPropertySchema : PropertySchema
{
  public ICollection<TimezoneShiftworkIntervalProperty> ExtendedParams { get; set; } = new List<TimezoneShiftworkIntervalProperty>();
}
