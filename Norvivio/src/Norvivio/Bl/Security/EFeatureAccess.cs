#pragma warning disable 1591, 0169, 0612
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace Norvivio.Bl.Security {
  /// <summary>
  /// Permissions for interaction with functional elements
  /// </summary>
  public enum EFeatureAccess {
    /// <summary>
    /// Forbid all other actions (only available if allowed)
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_FORBID_ALL")] FeatureAccessForbidAll = 0,
    /// <summary>
    /// Allow working with devices
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_DEVICES_SETUP")] FeatureAccessDevicesSetup = 1,
    /// <summary>
    /// Permission to work with media archives, indexes, rebuilding indexes
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_ARCHIVES_SETUP")] FeatureAccessArchivesSetup = 2,
    /// <summary>
    /// Allow configuration of alert detectors
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_DETECTORS_SETUP")] FeatureAccessDetectorsSetup = 3,
    /// <summary>
    /// Allow the rights subject to change rights for other subjects
    /// </summary>
    [global::System.ObsoleteAttribute]
    [pbr::OriginalName("FEATURE_ACCESS_USERS_RIGHTS_SETUP")] FeatureAccessUsersRightsSetup = 4,
    /// <summary>
    /// Allow layout configuration
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_CHANGING_LAYOUTS")] FeatureAccessChangingLayouts = 5,
    /// <summary>
    /// Resource export permissions
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_EXPORT")] FeatureAccessExport = 6,
    /// <summary>
    /// Allow working with layout tab
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_LAYOUTS_TAB")] FeatureAccessLayoutsTab = 7,
    /// <summary>
    /// Rights to work in the "General" settings in the "Settings" tab
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_SETTINGS_SETUP")] FeatureAccessSettingsSetup = 8,
    /// <summary>
    /// Right to manage the application open window.
    /// Enabled Hide and Close buttons instead of Minimize and Maximize.
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_MINMAX_BUTTON_ALLOWED")] FeatureAccessMinmaxButtonAllowed = 9,
    /// <summary>
    /// Allow working with system log
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_SYSTEM_JOURNAL")] FeatureAccessSystemJournal = 10,
    /// <summary>
    /// Allow domain management operations
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_DOMAIN_MANAGING_OPS")] FeatureAccessDomainManagingOps = 11,
    /// <summary>
    /// The option "Add camera to layout" in the camera menu
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_ADD_CAMERA_TO_LAYOUT_IN_MONITORING")] FeatureAccessAddCameraToLayoutInMonitoring = 12,
    /// <summary>
    /// Allow working with the search
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_SEARCH")] FeatureAccessSearch = 13,
    /// <summary>
    /// These values name separate features, not ordered levels, so comparing them numerically has
    /// no meaning.
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_EDIT_PTZ_PRESETS")] FeatureAccessEditPtzPresets = 14,
    /// <summary>
    /// Allow working with the "Programming" tab
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_PROGRAMMING_SETUP")] FeatureAccessProgrammingSetup = 15,
    /// <summary>
    /// Allow work within the web interface. All clients log in from the web interface
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_WEB_UI_LOGIN")] FeatureAccessWebUiLogin = 16,
    /// <summary>
    /// Allow work visibility of the context menu buttons for the camera
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_ALLOW_BUTTON_MENU_CAMERA")] FeatureAccessAllowButtonMenuCamera = 18,
    /// <summary>
    /// Allow work message captions
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_ALLOW_SHOW_TITLES")] FeatureAccessAllowShowTitles = 19,
    /// <summary>
    /// Allow show error messages
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_SHOW_ERROR_MESSAGES")] FeatureAccessShowErrorMessages = 20,
    /// <summary>
    /// The number 17 is not used. The values jump from 16 to 18, and existing numbers must keep
    /// their meaning.
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_IS_GUARD_ROLE")] FeatureAccessIsGuardRole = 21,
    [pbr::OriginalName("FEATURE_ACCESS_ALLOW_DELETE_RECORDS")] FeatureAccessAllowDeleteRecords = 22,
    [pbr::OriginalName("FEATURE_ACCESS_ALLOW_SHOW_PRIVACY_VIDEO_IN_ARCHIVE")] FeatureAccessAllowShowPrivacyVideoInArchive = 23,
    [pbr::OriginalName("FEATURE_ACCESS_ALLOW_SHOW_FACES_IN_LIVE")] FeatureAccessAllowShowFacesInLive = 24,
    [pbr::OriginalName("FEATURE_ACCESS_ALLOW_UNPROTECTED_EXPORT")] FeatureAccessAllowUnprotectedExport = 25,
    [pbr::OriginalName("FEATURE_ACCESS_REALTIME_RECOGNITION_SETUP")] FeatureAccessRealtimeRecognitionSetup = 26,
    [pbr::OriginalName("FEATURE_ACCESS_CONFIDENTIAL_BOOKMARKS")] FeatureAccessConfidentialBookmarks = 27,
    /// <summary>
    /// Allows to use the "Group" panel
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_GROUP_PANEL")] FeatureAccessGroupPanel = 28,
    /// <summary>
    /// This is the highest value in use. Any addition needs a number not already taken, including
    /// the obsolete 4.
    /// </summary>
    [pbr::OriginalName("FEATURE_ACCESS_OBJECT_PANEL_AND_CAMERA_SEARCH_PANEL")] FeatureAccessObjectPanelAndCameraSearchPanel = 29,
  }
}

#endregion


#endregion Designer generated code
