/*
 * Defines the shared shape of a property value attached to an entry of type T. Each value points
 * to a PropertyScheme and stores its value as JSON with readonly and internal flags.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

abstract class EntryProperty<T>
    where T : class
{
    /// <summary>
    /// Each derived class supplies the entry key, so it can set its own column name.
    /// </summary>
    public abstract Guid EntryId { get; set; }

    public T Entry { get; set; } = null!;

    // Denormalization
    [Column("property_scheme_id")]
    public virtual Guid PropertySchemeId { get; set; }
    public PropertyScheme PropertyScheme { get; set; } = null!;

    [Column("readonly")]
    public bool Readonly { get; set; }
    [Column("internal")]
    public bool Internal { get; set; }

    /// <summary>
    /// This is empty when PropertyScheme is not loaded, because the null check turns a missing
    /// navigation into "".
    /// </summary>
    [NotMapped]
    public string PropertyId => PropertyScheme?.PropertyId ?? "";

    [Column("value", TypeName = "jsonb")]
    public string Value { get; set; } = "";
    [Column("who_is")]
    public string Whois { get; set; } = "";
    [Column("created_at")]
    public DateTime CreatedAt { get; set; }
    [Column("updated_at")]
    public DateTime UpdatedAt { get; set; }
}
