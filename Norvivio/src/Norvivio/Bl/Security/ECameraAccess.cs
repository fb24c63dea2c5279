#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  /// <summary>
  /// Permissions for interacting with the camera object via API
  /// </summary>
  public enum ECameraAccess {
    /// <summary>
    /// Value not set
    /// </summary>
    [pbr::OriginalName("CAMERA_ACCESS_UNSPECIFIED")] CameraAccessUnspecified = 0,
    /// <summary>
    /// no rights to work with the camera
    /// </summary>
    [pbr::OriginalName("CAMERA_ACCESS_FORBID")] CameraAccessForbid = 10,
    /// <summary>
    /// the right to view the archive through the user interface only
    /// </summary>
    [pbr::OriginalName("CAMERA_ACCESS_ONLY_ARCHIVE")] CameraAccessOnlyArchive = 15,
    /// <summary>
    /// the right to use a live video stream with privacy protection
    /// </summary>
    [pbr::OriginalName("CAMERA_ACCESS_MONITORING_ON_PROTECTION")] CameraAccessMonitoringOnProtection = 20,
    /// <summary>
    /// the right to use a live stream without privacy protection
    /// </summary>
    [pbr::OriginalName("CAMERA_ACCESS_MONITORING")] CameraAccessMonitoring = 30,
    /// <summary>
    /// the right to access the video archive
    /// </summary>
    [pbr::OriginalName("CAMERA_ACCESS_ARCHIVE")] CameraAccessArchive = 40,
    /// <summary>
    /// the right to access the video archive, management of monitoring and archive
    /// </summary>
    [pbr::OriginalName("CAMERA_ACCESS_MONITORING_ARCHIVE_MANAGE")] CameraAccessMonitoringArchiveManage = 50,
    /// <summary>
    /// the right to access the video archive, monitoring and archive management, configuration
    /// </summary>
    [pbr::OriginalName("CAMERA_ACCESS_FULL")] CameraAccessFull = 60,
  }
}

#endregion


#endregion Designer generated code
