/*
 * Names the comparison applied when a numeric field is filtered, as a protobuf enum.
 */
#region Designer generated code

using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pbr = global::Google.Protobuf.Reflection;
using scg = System.Collections.Generic;
namespace Ixraren.Am {
  #region Enums
  public enum FieldNumericComparator {
    /// <summary>
    /// Zero is the default for an unset field, so it means no comparison was picked.
    /// </summary>
    [pbr::OriginalName("UNDEFINED_NUMERIC")] UndefinedNumeric = 0,
    [pbr::OriginalName("EQUALS")] Equals = 1,
    [pbr::OriginalName("LESS")] Less = 2,
    [pbr::OriginalName("MORE")] More = 3,
  }

  #endregion

}

#endregion Designer generated code
