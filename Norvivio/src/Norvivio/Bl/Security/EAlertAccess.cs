#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  /// <summary>
  /// Subject permissions for interacting with alerts
  /// </summary>
  public enum EAlertAccess {
    /// <summary>
    /// Zero is the protobuf default, so a missing alert permission reads as unspecified rather than
    /// forbidden.
    /// </summary>
    [pbr::OriginalName("ALERT_ACCESS_UNSPECIFIED")] AlertAccessUnspecified = 0,
    /// <summary>
    /// Forbid alert processing
    /// </summary>
    [pbr::OriginalName("ALERT_ACCESS_FORBID")] AlertAccessForbid = 10,
    /// <summary>
    /// Right to view, no processing
    /// </summary>
    [pbr::OriginalName("ALERT_ACCESS_VIEW_ONLY")] AlertAccessViewOnly = 20,
    /// <summary>
    /// View and process
    /// </summary>
    [pbr::OriginalName("ALERT_ACCESS_FULL")] AlertAccessFull = 30,
  }
}

#endregion


#endregion Designer generated code
