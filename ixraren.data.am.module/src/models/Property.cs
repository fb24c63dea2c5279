/*
 * Maps stored property values to database tables. The abstract base holds the columns that every
 * value row shares. Each subclass binds it to one table and maps the abstract entry key to that
 * table's own id column. A row pairs one entry with one schema through EntryId and
 * PropertySchemaId, and keeps the value as JSON text.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

internal abstract class EntryProperty
{
  /// <summary>
  /// Abstract so that each subclass can give the key its own column name, such as department_id or
  /// person_id. Code that works through the base type still reads the id the same way for every
  /// table.
  /// </summary>
  public abstract Guid EntryId { get; set; }

  [Column("property_schema_id")]
  public virtual Guid PropertySchemaId { get; set; }

  /// <summary>
  /// Kept as raw JSON text in a jsonb column. The default "{}" is an empty JSON object, so a new
  /// row is valid JSON before any value is set.
  /// </summary>
  [Column("value", TypeName = "jsonb")]
  public string Value { get; set; } = "{}";

  /// <summary>
  /// Starts as an empty string rather than null.
  /// </summary>
  [Column("who_is")]
  public string Whois { get; set; } = "";

  /// <summary>
  /// These flags belong to this value row and are separate from the schema's own Readonly and
  /// Internal columns; nothing here combines the two.
  /// </summary>
  [Column("readonly")]
  public bool Readonly { get; set; }

  [Column("internal")]
  public bool Internal { get; set; }

  /// <summary>
  /// Nothing shown sets the timestamps, so a new instance holds default(DateTime) until it is
  /// assigned.
  /// </summary>
  [Column("created_at")]
  public DateTime CreatedAt { get; set; }

  [Column("updated_at")]
  public DateTime UpdatedAt { get; set; }
}

[Table("department_properties")]
internal class DepartmentProperty : EntryProperty
{
  /// <summary>
  /// The override puts the department_id column name on the inherited key.
  /// </summary>
  [Column("department_id")]
  public override Guid EntryId { get; set; }

  /// <summary>
  /// The null! initializer only silences the nullable warning; the reference is null until it is
  /// assigned or loaded.
  /// </summary>
  public Department Department { get; set; } = null!;
  public DepartmentPropertySchema PropertySchema { get; set; } = null!;
}

[Table("person_properties")]
internal class PersonProperty : EntryProperty
{
  [Column("person_id")]
  public override Guid EntryId { get; set; }

  public Person Person { get; set; } = null!;
  public PersonPropertySchema PropertySchema { get; set; } = null!;
}

[Table("identifier_properties")]
internal class IdentifierProperty : EntryProperty
{
  [Column("identifier_id")]
  public override Guid EntryId { get; set; }

  public Identifier Identifier { get; set; } = null!;
  public IdentifierPropertySchema PropertySchema { get; set; } = null!;
}

[Table("level_properties")]
internal class LevelProperty : EntryProperty
{
  [Column("access_level_id")]
  public override Guid EntryId { get; set; }

  public AccessLevel AccessLevel { get; set; } = null!;
  public LevelPropertySchema PropertySchema { get; set; } = null!;
}

[Table("access_point_properties")]
internal class AccessPointProperty : EntryProperty
{
  [Column("access_point_id")]
  public override Guid EntryId { get; set; }

  public AccessPoint AccessPoint { get; set; } = null!;
  public AccessPointPropertySchema PropertySchema { get; set; } = null!;
}

[Table("timezone_properties")]
internal class TimezoneProperty : EntryProperty
{
  [Column("timezone_id")]
  public override Guid EntryId { get; set; }

  public Timezone Timezone { get; set; } = null!;
  public TimezonePropertySchema PropertySchema { get; set; } = null!;
}

[Table("timezone_interval_properties")]
internal class TimezoneIntervalProperty : EntryProperty
{
  [Column("timezone_interval_id")]
  public override Guid EntryId { get; set; }

  public TimezoneInterval TimezoneInterval { get; set; } = null!;
  public TimezoneIntervalPropertySchema PropertySchema { get; set; } = null!;
}

[Table("timezone_shiftwork_interval_properties")]
internal class TimezoneShiftworkIntervalProperty : EntryProperty
{
  [Column("timezone_shiftwork_interval_id")]
  public override Guid EntryId { get; set; }

  public TimezoneShiftworkInterval TimezoneShiftworkInterval { get; set; } = null!;
  public TimezoneShiftworkIntervalPropertySchema PropertySchema { get; set; } = null!;
}
