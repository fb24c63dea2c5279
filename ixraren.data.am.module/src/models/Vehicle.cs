/*
 * Vehicle row mapped column by column to the vehicles table, with an optional link to a person.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("vehicles")]
internal class Vehicle
{
  [Column("serial_id")]
  public int SerialId { get; init; }

  [Column("id")]
  public Guid Id { get; init; }

  [Column("model")]
  public string Model { get; set; }

  [Column("vin")]
  public string Vin { get; set; }

  /// <summary>
  /// Nullable, so a vehicle may have no person; the Person property holds the linked entity when
  /// one is set.
  /// </summary>
  [Column("person_id")]
  public Guid? PersonId { get; init; }

  [Column("created_at")]
  public DateTime CreatedAt { get; set; }

  [Column("updated_at")]
  public DateTime UpdatedAt { get; set; }

  public Person? Person { get; set; }

  [Column("name")]
  public string Name { get; set; } = "";

  [Column("license_plate")]
  public string LicensePlate { get; set; } = "";
}
