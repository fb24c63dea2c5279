/*
 * Maps the property_scheme table. Each row defines one extended property: its identifier, its
 * display text, its value type and a JSON default and constraint. It also records whether the
 * property is readonly or internal, which entry type it applies to and an optional category.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("property_scheme")]
class PropertyScheme : IId
{
    [Column("id")]
    public Guid Id { get; set; }
    [Column("serial_id")]
    public int SerialId { get; set; }
    [Column("property_id")]
    public string PropertyId { get; set; } = "";
    [Column("friendly_name")]
    public string FriendlyName { get; set; } = "";
    [Column("description")]
    public string Description { get; set; } = "";
    [Column("value_type")]
    public string Type { get; set; } = "";
    /// <summary>
    /// The default is the JSON empty object "{}", which is a valid jsonb value.
    /// </summary>
    [Column("default_value", TypeName = "jsonb")]
    public string DefaultValue { get; set; } = "{}";
    /// <summary>
    /// The constraint also starts as "{}", so a new scheme has no limits on its value.
    /// </summary>
    [Column("property_constraint", TypeName = "jsonb")]
    public string Constraint { get; set; } = "{}";
    [Column("readonly")]
    public bool Readonly { get; set; }
    [Column("internal")]
    public bool Internal { get; set; }

    [Column("entry_type")]
    public int EntryType { get; set; }

    [Column("property_category_id")]
    public Guid? PropertyCategoryId { get; set; }

    [Column("created_at")]
    public DateTime CreatedAt { get; set; }

    [Column("updated_at")]
    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// This collection and DepartmentExtendedParams are created empty and are get-only, so they are
    /// never null.
    /// </summary>
    public ICollection<PersonProperty> PersonExtendedParams { get; } = new List<PersonProperty>();

    public ICollection<DepartmentProperty> DepartmentExtendedParams { get; } = new List<DepartmentProperty>();

    public PropertyCategory? PropertyCategory { get; set; }
}
