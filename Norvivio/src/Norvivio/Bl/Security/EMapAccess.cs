#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  /// <summary>
  /// Permissions to work with the map tab
  /// </summary>
  public enum EMapAccess {
    /// <summary>
    /// Zero is the protobuf default and means unspecified. The map levels rise by ten, from forbid
    /// at 10 to full at 40.
    /// </summary>
    [pbr::OriginalName("MAP_ACCESS_UNSPECIFIED")] MapAccessUnspecified = 0,
    /// <summary>
    /// no rights to work with the map
    /// </summary>
    [pbr::OriginalName("MAP_ACCESS_FORBID")] MapAccessForbid = 10,
    /// <summary>
    /// the right to view the map only
    /// </summary>
    [pbr::OriginalName("MAP_ACCESS_VIEW_ONLY")] MapAccessViewOnly = 20,
    /// <summary>
    /// the right to view the map and change the scale
    /// </summary>
    [pbr::OriginalName("MAP_ACCESS_VIEW_SCALE")] MapAccessViewScale = 30,
    /// <summary>
    /// the right to work in the edit map mode
    /// </summary>
    [pbr::OriginalName("MAP_ACCESS_FULL")] MapAccessFull = 40,
  }
}

#endregion


#endregion Designer generated code
