/*
 * Two choices for how a modification treats existing data, numbered 0 and 1 to match their
 * protobuf names.
 */
#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  public enum EModificationMethod {
    /// <summary>
    /// As zero, MmKeepUnchanged is what protobuf yields when the field is not sent.
    /// </summary>
    [pbr::OriginalName("MM_KEEP_UNCHANGED")] MmKeepUnchanged = 0,
    [pbr::OriginalName("MM_OVERWRITE_DATA")] MmOverwriteData = 1,
  }
}

#endregion


#endregion Designer generated code
