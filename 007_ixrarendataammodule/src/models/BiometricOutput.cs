namespace ixraren.data.am.module.models;

/// <summary>
/// Read-only projection of a stored biometric credential; required members must be set at
/// construction, while unset strings and arrays default to empty rather than null.
/// </summary>
public record BiometricOutput
{
    #region Properties

    public required Guid Id { get; init; }
    public required Guid PersonId { get; init; }
    public string Name { get; init; } = "";
    public string DriverId { get; init; } = "";
    public required int Constraint { get; init; }
    public required int Index { get; init; }
    public required bool InheritAccessLevels { get; init; }
    /// <summary>
    /// Nullable flags keep "not set" distinct from false.
    /// </summary>
    public required bool? Blocked { get; init; }
    public required bool? AntiPassBack { get; init; }
    public required DateTime? BeginTime { get; init; }
    public required DateTime? ExpiredTime { get; init; }
    public required DateTime CreatedAt { get; init; }
    public required DateTime UpdatedAt { get; init; }
    public LevelOutput[] AccessLevels { get; init; } = [];
    /// <summary>
    /// Kept apart from AccessLevels so directly assigned and inherited levels are never merged.
    /// </summary>
    public LevelOutput[] InheritedAccessLevels { get; init; } = [];
    public required int SerialId { get; init; }
    public byte[] Blob { get; init; } = [];

    #endregion
}
