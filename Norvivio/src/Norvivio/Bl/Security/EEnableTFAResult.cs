/*
 * Result codes for a request to enable TFA, each mapped to its protobuf name by OriginalName.
 */
#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  public enum EEnableTFAResult {
    /// <summary>
    /// Being zero, EtrOk is what an unset result field decodes to under protobuf.
    /// </summary>
    [pbr::OriginalName("ETR_OK")] EtrOk = 0,
    [pbr::OriginalName("ETR_ALREADY_ENABLED")] EtrAlreadyEnabled = 1,
    [pbr::OriginalName("ETR_USER_NOT_EXIST")] EtrUserNotExist = 2,
    [pbr::OriginalName("ETR_FAILURE")] EtrFailure = 3,
  }
}

#endregion


#endregion Designer generated code
