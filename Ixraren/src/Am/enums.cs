/*
 * Holds two protobuf enums: a single-member NullValue and the sort direction used by requests that
 * order results.
 */
#region Designer generated code

using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Ixraren.Am {
  #region Enums
  public enum NullValue {
    [pbr::OriginalName("NULL_VALUE")] NullValue = 0,
  }

  /// <summary>
  /// Возможные направления сортировки
  /// </summary>
  public enum SortingDirection {
    /// <summary>
    /// Asc is zero, so a request that leaves the direction unset sorts ascending.
    /// </summary>
    [pbr::OriginalName("ASC")] Asc = 0,
    [pbr::OriginalName("DESC")] Desc = 1,
  }

  #endregion

}

#endregion Designer generated code
