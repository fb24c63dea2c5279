/*
 * Defines the columns that all property definitions share, along with their public output records.
 * Value rows point to one of these definitions through PropertySchemaId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

internal abstract class PropertySchema
{
  [Column("id")]
  public Guid Id { get; set; }

  [Column("serial_id")]
  public int SerialId { get; set; }

  /// <summary>
  /// A string key that is separate from the Guid Id and from SerialId.
  /// </summary>
  [Column("property_id")]
  public string PropertyId { get; set; } = "";

  [Column("friendly_name")]
  public string FriendlyName { get; set; } = "";

  [Column("description")]
  public string Description { get; set; } = "";

  /// <summary>
  /// Stored in value_type as free text; nothing here limits which names are allowed.
  /// </summary>
  [Column("value_type")]
  public string Type { get; set; } = "";

  /// <summary>
  /// The default and the constraint are kept as jsonb text, and both start as the empty JSON object
  /// "{}".
  /// </summary>
  [Column("default_value", TypeName = "jsonb")]
  public string DefaultValue { get; set; } = "{}";

  [Column("property_constraint", TypeName = "jsonb")]
  public string Constraint { get; set; } = "{}";

  [Column("readonly")]
  public bool Readonly { get; set; }

  [Column("internal")]
  public bool Internal { get; set; }

  [Column("created_at")]
  public DateTime CreatedAt { get; set; }

  [Column("updated_at")]
  public DateTime UpdatedAt { get; set; }

  /// <summary>
  /// Nullable, so a schema may have no category; in that case the PropertyCategory navigation is
  /// null as well.
  /// </summary>
  [Column("property_category_id")]
  public Guid? PropertyCategoryId { get; set; }

  public virtual PropertyCategory? PropertyCategory { get; set; }
}

public record PropertySchemaOutput
{
  public Guid Id { get; init; }
  public int SerialId { get; init; }
  public string PropertyId { get; init; } = "";
  public string FriendlyName { get; init; } = "";
  public string Description { get; init; } = "";
  public string Type { get; init; } = "";
  public bool Readonly { get; init; }
  public bool Internal { get; init; }
  public string DefaultValue { get; init; } = "{}";
  public string Constraint { get; init; } = "{}";
  public DateTime CreatedAt { get; init; }
  public DateTime UpdatedAt { get; init; }

  public Guid? PropertyCategoryId { get; init; }
  /// <summary>
  /// Nests the category's output shape, which stays null when there is no category.
  /// </summary>
  public PropertyCategoryOutput? PropertyCategory { get; init; }
}

/// <summary>
/// Like the category filter, it carries only a page token.
/// </summary>
public record struct PropertySchemaFilterOptions(PageToken Token);

/// <summary>
/// Pairs one entry's id with a schema's output. The new() initializer means PropertySchemaOutput is
/// never null, even when nothing is assigned.
/// </summary>
public record EntryPropertySchemaOutput
{
  public Guid EntryId { get; init; }
  public PropertySchemaOutput PropertySchemaOutput { get; init; } = new();
}
