/*
 * Access levels for IXRAREN, numbered in steps of ten from Unspecified at 0 to ViewManageConfigure
 * at 40.
 */
#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  public enum EIxrarenAccess {
    /// <summary>
    /// Value not set
    /// </summary>
    [pbr::OriginalName("IXRAREN_ACCESS_UNSPECIFIED")] IxrarenAccessUnspecified = 0,
    /// <summary>
    /// No rights to work
    /// </summary>
    [pbr::OriginalName("IXRAREN_ACCESS_FORBID")] IxrarenAccessForbid = 10,
    /// <summary>
    /// View, ViewManage and ViewManageConfigure have no doc comments. Zero is the protobuf default,
    /// so an absent field reads as Unspecified, which is distinct from Forbid at 10.
    /// </summary>
    [pbr::OriginalName("IXRAREN_ACCESS_VIEW")] IxrarenAccessView = 20,
    [pbr::OriginalName("IXRAREN_ACCESS_VIEW_MANAGE")] IxrarenAccessViewManage = 30,
    [pbr::OriginalName("IXRAREN_ACCESS_VIEW_MANAGE_CONFIGURE")] IxrarenAccessViewManageConfigure = 40,
  }
}

#endregion


#endregion Designer generated code
