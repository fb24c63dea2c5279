/*
 * Lists the card kinds a constraint can name, as a protobuf enum whose OriginalName attributes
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
  /// Тип карты
  /// </summary>
  public enum CardTypeConstraints {
    /// <summary>
    /// Zero is what an unset protobuf enum field reads as, so it means no card type chosen.
    /// </summary>
    [pbr::OriginalName("UNDEFINED_CARD_TYPE")] UndefinedCardType = 0,
    [pbr::OriginalName("EMPLOYEE_CARD")] EmployeeCard = 1,
    [pbr::OriginalName("GUEST_CARD")] GuestCard = 2,
    [pbr::OriginalName("ADMINISTRATOR_CARD")] AdministratorCard = 3,
  }

  #endregion

}

#endregion Designer generated code
