/*
 * Maps the biometrics_access_levels table, where each row links one biometric to one access level
 * by their ids.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ixraren.data.am.module.models;

[Table("biometrics_access_levels")]
class BiometricLevel
{
    #region Properties

    [Column("biometric_id")]
    public Guid BiometricId { get; set; }
    /// <summary>
    /// null! only silences the nullable warning; no code here assigns these navigations.
    /// </summary>
    public Biometric Biometric { get; set; } = null!;

    [Column("access_level_id")]
    public Guid AccessLevelId { get; set; }
    public AccessLevel AccessLevel { get; set; } = null!;

    #endregion
}
