#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  /// <summary>
  /// Permissions to work with macros
  /// </summary>
  public enum EMacrosAccess {
    /// <summary>
    /// Full jumps to 1000, so steps of ten between levels cannot be assumed for this enum.
    /// </summary>
    [pbr::OriginalName("MACROS_ACCESS_UNSPECIFIED")] MacrosAccessUnspecified = 0,
    /// <summary>
    /// no rights, no access
    /// </summary>
    [pbr::OriginalName("MACROS_ACCESS_FORBID")] MacrosAccessForbid = 10,
    /// <summary>
    /// macro execution, macro editing
    /// </summary>
    [pbr::OriginalName("MACROS_ACCESS_FULL")] MacrosAccessFull = 1000,
  }
}

#endregion


#endregion Designer generated code
