/*
 * Defines a category that groups property schemas, together with its public output shape and its
 * paging filter. The entity has one collection for each schema kind, eight in all. The output
 * record carries only the three scalar fields.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("property_categories")]
internal class PropertyCategory
{
  [Column("id")]
  public Guid Id { get; set; }

  /// <summary>
  /// SerialId is a second key beside the Guid Id.
  /// </summary>
  [Column("serial_id")]
  public int SerialId { get; set; }

  [Column("friendly_name")]
  public string FriendlyName { get; set; } = "";

  /// <summary>
  /// Every collection starts as an empty List, so callers can enumerate or add to it without a null
  /// check.
  /// </summary>
  public ICollection<DepartmentPropertySchema> DepartmentPropertySchemas { get; set; } = new List<DepartmentPropertySchema>();
  public ICollection<PersonPropertySchema> PersonPropertySchemas { get; set; } = new List<PersonPropertySchema>();
  public ICollection<IdentifierPropertySchema> IdentifierPropertySchemas { get; set; } = new List<IdentifierPropertySchema>();

  public ICollection<TimezonePropertySchema> TimezonePropertySchemas { get; set; } = new List<TimezonePropertySchema>();
  public ICollection<TimezoneIntervalPropertySchema> TimezoneIntervalPropertySchemas { get; set; } = new List<TimezoneIntervalPropertySchema>();
  public ICollection<TimezoneShiftworkIntervalPropertySchema> TimezoneShiftworkIntervalPropertySchemas { get; set; } = new List<TimezoneShiftworkIntervalPropertySchema>();

  public ICollection<LevelPropertySchema> LevelPropertySchemas { get; set; } = new List<LevelPropertySchema>();
  public ICollection<AccessPointPropertySchema> AccessPointPropertySchemas { get; set; } = new List<AccessPointPropertySchema>();
}

/// <summary>
/// The entity is internal, so public signatures can't expose it; this public record carries its
/// scalar fields instead.
/// </summary>
public record PropertyCategoryOutput
{
  public Guid Id { get; init; }
  public int SerialId { get; init; }
  public string FriendlyName { get; init; } = "";
}

/// <summary>
/// Holds only a PageToken, so listing categories can be paged but not filtered by any field.
/// </summary>
public record struct PropertyCategoryFilterOptions(PageToken Token);
