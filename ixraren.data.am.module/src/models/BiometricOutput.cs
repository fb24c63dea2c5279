namespace ixraren.data.am.module.models;

/// <summary>
/// Read-only projection of a stored biometric credential; unset strings and arrays default to
/// empty rather than null.
/// </summary>
public record BiometricOutput
{
    #region Properties

    public Guid Id { get; init; }
    public Guid PersonId { get; init; }
    public string Name { get; init; } = "";
    public string DriverId { get; init; } = "";
    public int Constraint { get; init; }
    public int Index { get; init; }
    public bool InheritAccessLevels { get; init; }
    /// <summary>
    /// Nullable flags keep "not set" distinct from false.
    /// </summary>
    public bool? Blocked { get; init; }
    public bool? AntiPassBack { get; init; }
    public DateTime? BeginTime { get; init; }
    public DateTime? ExpiredTime { get; init; }
    public DateTime CreatedAt { get; init; }
    public DateTime UpdatedAt { get; init; }
    public LevelOutput[] AccessLevels { get; init; } = [];
    /// <summary>
    /// Kept apart from AccessLevels so directly assigned and inherited levels are never merged.
    /// </summary>
    public LevelOutput[] InheritedAccessLevels { get; init; } = [];
    public int SerialId { get; init; }
    public byte[] Blob { get; init; } = [];

    #endregion
}
