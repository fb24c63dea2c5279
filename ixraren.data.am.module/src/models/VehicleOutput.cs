namespace ixraren.data.am.module.models;

/// <summary>
/// Model and Vin default to empty, like the other texts, so a key-only output maps to a message.
/// </summary>
public record VehicleOutput
{
  public int SerialId { get; init; }
  public Guid Id { get; init; }
  public string Name { get; init; } = "";
  public string LicensePlate { get; init; } = "";
  public string Model { get; init; } = "";
  public string Vin { get; init; } = "";
  public Guid? PersonId { get; init; }
  public DateTime CreatedAt { get; init; }
  public DateTime UpdatedAt { get; init; }
}
