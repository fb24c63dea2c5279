#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  /// <summary>
  /// Subject permissions for accessing the Archive tab
  /// </summary>
  public enum EArchiveAccess {
    /// <summary>
    /// Zero is the protobuf default, so an unset value is unspecified and not forbid. Forbid and
    /// full are 10 and 20.
    /// </summary>
    [pbr::OriginalName("ARCHIVE_ACCESS_UNSPECIFIED")] ArchiveAccessUnspecified = 0,
    /// <summary>
    /// no rights, the Archive tab is disabled
    /// </summary>
    [pbr::OriginalName("ARCHIVE_ACCESS_FORBID")] ArchiveAccessForbid = 10,
    /// <summary>
    /// main archive is available
    /// </summary>
    [pbr::OriginalName("ARCHIVE_ACCESS_FULL")] ArchiveAccessFull = 20,
  }
}

#endregion


#endregion Designer generated code
