/*
 * Lists the kinds of biometric data a constraint can name, as a protobuf enum whose OriginalName
 * attributes hold the wire names.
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
  /// Биометрия
  /// </summary>
  public enum BiometricConstraints {
    /// <summary>
    /// Zero is what an unset protobuf enum field reads as, so it means no biometric kind chosen.
    /// </summary>
    [pbr::OriginalName("UNDEFINED_BIOMETRIC_DATA")] UndefinedBiometricData = 0,
    [pbr::OriginalName("FINGERPRINT")] Fingerprint = 1,
    [pbr::OriginalName("PALM")] Palm = 2,
    [pbr::OriginalName("FACE")] Face = 3,
    [pbr::OriginalName("PHOTO")] Photo = 4,
  }

  #endregion

}

#endregion Designer generated code
