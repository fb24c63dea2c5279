/*
 * Result codes for a request to disable TFA, each tied by OriginalName to its protobuf enum name.
 */
#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  public enum EDisableTFAResult {
    /// <summary>
    /// Zero is the protobuf default, so a reply whose result was never set reads as DtrOk.
    /// </summary>
    [pbr::OriginalName("DTR_OK")] DtrOk = 0,
    [pbr::OriginalName("DTR_TFA_NOT_ENABLED")] DtrTfaNotEnabled = 1,
    [pbr::OriginalName("DTR_TFA_TYPE_MISMATCH")] DtrTfaTypeMismatch = 2,
    [pbr::OriginalName("DTR_WRONG_CODE")] DtrWrongCode = 3,
    [pbr::OriginalName("DTR_FAILURE")] DtrFailure = 4,
  }
}

#endregion


#endregion Designer generated code
