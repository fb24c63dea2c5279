#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  /// <summary>
  /// Permissions to work with comments
  /// </summary>
  public enum EBookmarkAccess {
    /// <summary>
    /// From 20 upward, each level repeats the rights of the one below and adds more. Keeping the
    /// gaps of ten lets new levels fit between them.
    /// </summary>
    [pbr::OriginalName("BOOKMARK_ACCESS_UNSPECIFIED")] BookmarkAccessUnspecified = 0,
    /// <summary>
    /// Deny right to work
    /// </summary>
    [pbr::OriginalName("BOOKMARK_ACCESS_NO")] BookmarkAccessNo = 10,
    /// <summary>
    /// Right to create a comment
    /// </summary>
    [pbr::OriginalName("BOOKMARK_ACCESS_CREATE")] BookmarkAccessCreate = 20,
    /// <summary>
    /// Right to create a comment
    /// Right to protect comments from the use of the functions Delete, Edit
    /// </summary>
    [pbr::OriginalName("BOOKMARK_ACCESS_CREATE_PROTECT")] BookmarkAccessCreateProtect = 30,
    /// <summary>
    /// Right to create a comment
    /// Right to protect a comment from editing, deleting
    /// Right to clear all comments
    /// </summary>
    [pbr::OriginalName("BOOKMARK_ACCESS_CREATE_PROTECT_EDIT_DELETE")] BookmarkAccessCreateProtectEditDelete = 40,
  }
}

#endregion


#endregion Designer generated code
