/*
 * Names the comparison applied when a string field is filtered, as a protobuf enum with wire names
 * in OriginalName.
 */
#region Designer generated code

using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pbr = global::Google.Protobuf.Reflection;
using scg = System.Collections.Generic;
namespace Ixraren.Am {
  #region Enums
  public enum FieldStringComparator {
    /// <summary>
    /// Zero is the default for an unset field, so it means no string comparison was picked.
    /// </summary>
    [pbr::OriginalName("UNDEFINED_STRING")] UndefinedString = 0,
    [pbr::OriginalName("CONTAINS")] Contains = 1,
    [pbr::OriginalName("MATCHES")] Matches = 2,
    [pbr::OriginalName("STARTS_WITH")] StartsWith = 3,
    [pbr::OriginalName("ENDS_WITH")] EndsWith = 4,
  }

  #endregion

}

#endregion Designer generated code
