/*
 * Lists the person kinds a constraint can name, as a protobuf enum whose OriginalName attributes
 * hold the wire names.
 */
#region Designer generated code

using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pbr = global::Google.Protobuf.Reflection;
using scg = System.Collections.Generic;
namespace Ixraren.Am {
  #region Enums
  /// <summary>
  /// Тип пользователя
  /// </summary>
  public enum PersonTypeConstraints {
    /// <summary>
    /// Zero is what an unset protobuf enum field reads as, so it means no person type chosen.
    /// </summary>
    [pbr::OriginalName("UNDEFINED_PERSON_TYPE")] UndefinedPersonType = 0,
    [pbr::OriginalName("EMPLOYEE")] Employee = 1,
    [pbr::OriginalName("GUEST")] Guest = 2,
    [pbr::OriginalName("ADMINISTRATOR")] Administrator = 3,
  }

  #endregion

}

#endregion Designer generated code
