/*
 * Links a biometric to an access level by id; required makes initializers set both.
 */
namespace ixraren.data.am.module.models;

public record BiometricLevelOutput
{
    #region Properties

    public required Guid BiometricId { get; init; }
    public required Guid AccessLevelId { get; init; }

    #endregion
}
