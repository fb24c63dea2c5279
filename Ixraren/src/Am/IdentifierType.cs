/*
 * Lists the credential identifier kinds as a protobuf enum; OriginalName keeps each name's exact
 * mixed case on the wire.
 */
#region Designer generated code

using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pbr = global::Google.Protobuf.Reflection;
using scg = System.Collections.Generic;
namespace Ixraren.Am {
  #region Enums
  public enum IdentifierType {
    [pbr::OriginalName("UNDEFINED_ID_TYPE")] UndefinedIdType = 0,
    [pbr::OriginalName("Wiegand26")] Wiegand26 = 1,
    [pbr::OriginalName("Wiegand32")] Wiegand32 = 2,
    [pbr::OriginalName("Mifare4")] Mifare4 = 3,
    [pbr::OriginalName("Mifare7")] Mifare7 = 4,
    /// <summary>
    /// Numbering jumps from 5 to 20 after this member; these numbers are wire values, so existing
    /// ones must keep their numbers when members are added.
    /// </summary>
    [pbr::OriginalName("Mifare8")] Mifare8 = 5,
    /// <summary>
    /// Ключ таблетка
    /// </summary>
    [pbr::OriginalName("TouchMemory")] TouchMemory = 20,
    /// <summary>
    /// Пин код
    /// </summary>
    [pbr::OriginalName("Pin")] Pin = 21,
  }

  #endregion

}

#endregion Designer generated code
