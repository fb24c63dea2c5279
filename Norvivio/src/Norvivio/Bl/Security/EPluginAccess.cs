#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  /// <summary>
  /// Permission to work with a plugin
  /// </summary>
  public enum EPluginAccess {
    /// <summary>
    /// Access permission is not set
    /// </summary>
    [pbr::OriginalName("PLUGIN_ACCESS_UNSPECIFIED")] PluginAccessUnspecified = 0,
    /// <summary>
    /// Forbid plugin access
    /// </summary>
    [pbr::OriginalName("PLUGIN_ACCESS_FORBID")] PluginAccessForbid = 10,
    /// <summary>
    /// Right to read plugin data
    /// </summary>
    [pbr::OriginalName("PLUGIN_ACCESS_READ")] PluginAccessRead = 20,
    /// <summary>
    /// Right to fully work with the plugin
    /// </summary>
    [pbr::OriginalName("PLUGIN_ACCESS_WRITE")] PluginAccessWrite = 30,
  }
}

#endregion


#endregion Designer generated code
