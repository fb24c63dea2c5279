#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  /// <summary>
  /// Microphone permissions
  /// </summary>
  public enum EMicrophoneAccess {
    /// <summary>
    /// Zero is the protobuf default and means unspecified. The levels rise by ten, from forbid at
    /// 10 to full at 30.
    /// </summary>
    [pbr::OriginalName("MICROPHONE_ACCESS_UNSPECIFIED")] MicrophoneAccessUnspecified = 0,
    /// <summary>
    /// no rights to view and listen to privacy audio
    /// </summary>
    [pbr::OriginalName("MICROPHONE_ACCESS_FORBID")] MicrophoneAccessForbid = 10,
    /// <summary>
    /// the right to work with privacy on a live stream
    /// </summary>
    [pbr::OriginalName("MICROPHONE_ACCESS_MONITORING")] MicrophoneAccessMonitoring = 20,
    /// <summary>
    /// full rights
    /// </summary>
    [pbr::OriginalName("MICROPHONE_ACCESS_FULL")] MicrophoneAccessFull = 30,
  }
}

#endregion


#endregion Designer generated code
