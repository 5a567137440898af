namespace InTouch.App.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("InTouch.App.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Application_Aborted {
            get {
                return ResourceManager.GetString("Application_Aborted", resourceCulture);
            }
        }
        
        public static string Application_Available {
            get {
                return ResourceManager.GetString("Application_Available", resourceCulture);
            }
        }
        
        public static string Application_Cancel {
            get {
                return ResourceManager.GetString("Application_Cancel", resourceCulture);
            }
        }
        
        public static string Application_Cancel_Tooltip {
            get {
                return ResourceManager.GetString("Application_Cancel_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_Close {
            get {
                return ResourceManager.GetString("Application_Close", resourceCulture);
            }
        }
        
        public static string Application_Description_BuildIT {
            get {
                return ResourceManager.GetString("Application_Description_BuildIT", resourceCulture);
            }
        }
        
        public static string Application_Description_CAD_Translator {
            get {
                return ResourceManager.GetString("Application_Description_CAD_Translator", resourceCulture);
            }
        }
        
        public static string Application_Description_CAM2 {
            get {
                return ResourceManager.GetString("Application_Description_CAM2", resourceCulture);
            }
        }
        
        public static string Application_Description_Device_Center {
            get {
                return ResourceManager.GetString("Application_Description_Device_Center", resourceCulture);
            }
        }
        
        public static string Application_Description_RPM_Control_Center {
            get {
                return ResourceManager.GetString("Application_Description_RPM_Control_Center", resourceCulture);
            }
        }
        
        public static string Application_Description_RPM_Control_Server {
            get {
                return ResourceManager.GetString("Application_Description_RPM_Control_Server", resourceCulture);
            }
        }
        
        public static string Application_Description_RPM_Control_Station {
            get {
                return ResourceManager.GetString("Application_Description_RPM_Control_Station", resourceCulture);
            }
        }
        
        public static string Application_Description_SCENE {
            get {
                return ResourceManager.GetString("Application_Description_SCENE", resourceCulture);
            }
        }
        
        public static string Application_Description_ZONE_2D {
            get {
                return ResourceManager.GetString("Application_Description_ZONE_2D", resourceCulture);
            }
        }
        
        public static string Application_Failed {
            get {
                return ResourceManager.GetString("Application_Failed", resourceCulture);
            }
        }
        
        public static string Application_FilterOptions {
            get {
                return ResourceManager.GetString("Application_FilterOptions", resourceCulture);
            }
        }
        
        public static string Application_FilterOptions_Installed {
            get {
                return ResourceManager.GetString("Application_FilterOptions_Installed", resourceCulture);
            }
        }
        
        public static string Application_GenericMessages_UnexpectedFailure {
            get {
                return ResourceManager.GetString("Application_GenericMessages_UnexpectedFailure", resourceCulture);
            }
        }
        
        public static string Application_Heal {
            get {
                return ResourceManager.GetString("Application_Heal", resourceCulture);
            }
        }
        
        public static string Application_Heal_Tooltip {
            get {
                return ResourceManager.GetString("Application_Heal_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_Initializing {
            get {
                return ResourceManager.GetString("Application_Initializing", resourceCulture);
            }
        }
        
        public static string Application_Install {
            get {
                return ResourceManager.GetString("Application_Install", resourceCulture);
            }
        }
        
        public static string Application_Install_Request {
            get {
                return ResourceManager.GetString("Application_Install_Request", resourceCulture);
            }
        }
        
        public static string Application_Install_Tooltip {
            get {
                return ResourceManager.GetString("Application_Install_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_InstallComplete {
            get {
                return ResourceManager.GetString("Application_InstallComplete", resourceCulture);
            }
        }
        
        public static string Application_InstallCompleteDetail {
            get {
                return ResourceManager.GetString("Application_InstallCompleteDetail", resourceCulture);
            }
        }
        
        public static string Application_Installed {
            get {
                return ResourceManager.GetString("Application_Installed", resourceCulture);
            }
        }
        
        public static string Application_Installing {
            get {
                return ResourceManager.GetString("Application_Installing", resourceCulture);
            }
        }
        
        public static string Application_InstallMessages_Finish {
            get {
                return ResourceManager.GetString("Application_InstallMessages_Finish", resourceCulture);
            }
        }
        
        public static string Application_InstallMessages_Start {
            get {
                return ResourceManager.GetString("Application_InstallMessages_Start", resourceCulture);
            }
        }
        
        public static string Application_Name {
            get {
                return ResourceManager.GetString("Application_Name", resourceCulture);
            }
        }
        
        public static string Application_Ok {
            get {
                return ResourceManager.GetString("Application_Ok", resourceCulture);
            }
        }
        
        public static string Application_Quit {
            get {
                return ResourceManager.GetString("Application_Quit", resourceCulture);
            }
        }
        
        public static string Application_Quit_Description {
            get {
                return ResourceManager.GetString("Application_Quit_Description", resourceCulture);
            }
        }
        
        public static string Application_RefreshInTouch {
            get {
                return ResourceManager.GetString("Application_RefreshInTouch", resourceCulture);
            }
        }
        
        public static string Application_RefreshLicenses {
            get {
                return ResourceManager.GetString("Application_RefreshLicenses", resourceCulture);
            }
        }
        
        public static string Application_Repair {
            get {
                return ResourceManager.GetString("Application_Repair", resourceCulture);
            }
        }
        
        public static string Application_Repair_Request {
            get {
                return ResourceManager.GetString("Application_Repair_Request", resourceCulture);
            }
        }
        
        public static string Application_Repair_Tooltip {
            get {
                return ResourceManager.GetString("Application_Repair_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_RepairComplete {
            get {
                return ResourceManager.GetString("Application_RepairComplete", resourceCulture);
            }
        }
        
        public static string Application_RepairCompleteDetail {
            get {
                return ResourceManager.GetString("Application_RepairCompleteDetail", resourceCulture);
            }
        }
        
        public static string Application_Repairing {
            get {
                return ResourceManager.GetString("Application_Repairing", resourceCulture);
            }
        }
        
        public static string Application_RepairMessages_Finish {
            get {
                return ResourceManager.GetString("Application_RepairMessages_Finish", resourceCulture);
            }
        }
        
        public static string Application_RepairMessages_Start {
            get {
                return ResourceManager.GetString("Application_RepairMessages_Start", resourceCulture);
            }
        }
        
        public static string Application_Resume_Request {
            get {
                return ResourceManager.GetString("Application_Resume_Request", resourceCulture);
            }
        }
        
        public static string Application_ResumeMessages_Finish {
            get {
                return ResourceManager.GetString("Application_ResumeMessages_Finish", resourceCulture);
            }
        }
        
        public static string Application_ResumeMessages_Start {
            get {
                return ResourceManager.GetString("Application_ResumeMessages_Start", resourceCulture);
            }
        }
        
        public static string Application_Resuming {
            get {
                return ResourceManager.GetString("Application_Resuming", resourceCulture);
            }
        }
        
        public static string Application_Rollback {
            get {
                return ResourceManager.GetString("Application_Rollback", resourceCulture);
            }
        }
        
        public static string Application_Rollback_Tooltip {
            get {
                return ResourceManager.GetString("Application_Rollback_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_RollbackToEntitlement {
            get {
                return ResourceManager.GetString("Application_RollbackToEntitlement", resourceCulture);
            }
        }
        
        public static string Application_RollbackToEntitlement_Tooltip {
            get {
                return ResourceManager.GetString("Application_RollbackToEntitlement_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_Run {
            get {
                return ResourceManager.GetString("Application_Run", resourceCulture);
            }
        }
        
        public static string Application_Run_Tooltip {
            get {
                return ResourceManager.GetString("Application_Run_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_ServiceRestart {
            get {
                return ResourceManager.GetString("Application_ServiceRestart", resourceCulture);
            }
        }
        
        public static string Application_ServiceRestart_Tooltip {
            get {
                return ResourceManager.GetString("Application_ServiceRestart_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_StillRunning {
            get {
                return ResourceManager.GetString("Application_StillRunning", resourceCulture);
            }
        }
        
        public static string Application_StillRunningDetail {
            get {
                return ResourceManager.GetString("Application_StillRunningDetail", resourceCulture);
            }
        }
        
        public static string Application_SwitchChannel {
            get {
                return ResourceManager.GetString("Application_SwitchChannel", resourceCulture);
            }
        }
        
        public static string Application_SwitchChannel_Tooltip {
            get {
                return ResourceManager.GetString("Application_SwitchChannel_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_SystemHeal {
            get {
                return ResourceManager.GetString("Application_SystemHeal", resourceCulture);
            }
        }
        
        public static string Application_Uninstall {
            get {
                return ResourceManager.GetString("Application_Uninstall", resourceCulture);
            }
        }
        
        public static string Application_Uninstall_Request {
            get {
                return ResourceManager.GetString("Application_Uninstall_Request", resourceCulture);
            }
        }
        
        public static string Application_Uninstall_Tooltip {
            get {
                return ResourceManager.GetString("Application_Uninstall_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_UninstallDisabled_Tooltip {
            get {
                return ResourceManager.GetString("Application_UninstallDisabled_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_Uninstalling {
            get {
                return ResourceManager.GetString("Application_Uninstalling", resourceCulture);
            }
        }
        
        public static string Application_UninstallingIn {
            get {
                return ResourceManager.GetString("Application_UninstallingIn", resourceCulture);
            }
        }
        
        public static string Application_UninstallMessages_Start {
            get {
                return ResourceManager.GetString("Application_UninstallMessages_Start", resourceCulture);
            }
        }
        
        public static string Application_Update {
            get {
                return ResourceManager.GetString("Application_Update", resourceCulture);
            }
        }
        
        public static string Application_Update_Request {
            get {
                return ResourceManager.GetString("Application_Update_Request", resourceCulture);
            }
        }
        
        public static string Application_Update_Tooltip {
            get {
                return ResourceManager.GetString("Application_Update_Tooltip", resourceCulture);
            }
        }
        
        public static string Application_UpdateAllApplications {
            get {
                return ResourceManager.GetString("Application_UpdateAllApplications", resourceCulture);
            }
        }
        
        public static string Application_UpdateComplete {
            get {
                return ResourceManager.GetString("Application_UpdateComplete", resourceCulture);
            }
        }
        
        public static string Application_UpdateCompleteDetail {
            get {
                return ResourceManager.GetString("Application_UpdateCompleteDetail", resourceCulture);
            }
        }
        
        public static string Application_Updated_ClosingIn {
            get {
                return ResourceManager.GetString("Application_Updated_ClosingIn", resourceCulture);
            }
        }
        
        public static string Application_UpdateMessages_Finish {
            get {
                return ResourceManager.GetString("Application_UpdateMessages_Finish", resourceCulture);
            }
        }
        
        public static string Application_UpdateMessages_Start {
            get {
                return ResourceManager.GetString("Application_UpdateMessages_Start", resourceCulture);
            }
        }
        
        public static string Application_Updating {
            get {
                return ResourceManager.GetString("Application_Updating", resourceCulture);
            }
        }
        
        public static string ApplicationInstallPopup_ChannelLabel {
            get {
                return ResourceManager.GetString("ApplicationInstallPopup_ChannelLabel", resourceCulture);
            }
        }
        
        public static string ApplicationInstallPopup_ChannelSelectOne {
            get {
                return ResourceManager.GetString("ApplicationInstallPopup_ChannelSelectOne", resourceCulture);
            }
        }
        
        public static string ApplicationInstallPopup_ChannelSelectorPopupDisplayName_Format {
            get {
                return ResourceManager.GetString("ApplicationInstallPopup_ChannelSelectorPopupDisplayName_Format", resourceCulture);
            }
        }
        
        public static string ApplicationInstallPopup_InstallButton {
            get {
                return ResourceManager.GetString("ApplicationInstallPopup_InstallButton", resourceCulture);
            }
        }
        
        public static string ApplicationInstallPopup_VersionLabel {
            get {
                return ResourceManager.GetString("ApplicationInstallPopup_VersionLabel", resourceCulture);
            }
        }
        
        public static string CatalogLoad_Error {
            get {
                return ResourceManager.GetString("CatalogLoad_Error", resourceCulture);
            }
        }
        
        public static string CatalogLoad_Error_Action {
            get {
                return ResourceManager.GetString("CatalogLoad_Error_Action", resourceCulture);
            }
        }
        
        public static string Channel {
            get {
                return ResourceManager.GetString("Channel", resourceCulture);
            }
        }
        
        public static string ChannelTranslations_EAP {
            get {
                return ResourceManager.GetString("ChannelTranslations_EAP", resourceCulture);
            }
        }
        
        public static string ChannelTranslations_Nightly {
            get {
                return ResourceManager.GetString("ChannelTranslations_Nightly", resourceCulture);
            }
        }
        
        public static string ChannelTranslations_Sprint {
            get {
                return ResourceManager.GetString("ChannelTranslations_Sprint", resourceCulture);
            }
        }
        
        public static string ChannelTranslations_Stable {
            get {
                return ResourceManager.GetString("ChannelTranslations_Stable", resourceCulture);
            }
        }
        
        public static string ChannelTranslations_Unstable {
            get {
                return ResourceManager.GetString("ChannelTranslations_Unstable", resourceCulture);
            }
        }
        
        public static string CheckLicense_StatusChecking {
            get {
                return ResourceManager.GetString("CheckLicense_StatusChecking", resourceCulture);
            }
        }
        
        public static string CheckLicense_StatusFinished {
            get {
                return ResourceManager.GetString("CheckLicense_StatusFinished", resourceCulture);
            }
        }
        
        public static string CheckLicense_StatusUnchecked {
            get {
                return ResourceManager.GetString("CheckLicense_StatusUnchecked", resourceCulture);
            }
        }
        
        public static string CollectSupportFiles_Wait {
            get {
                return ResourceManager.GetString("CollectSupportFiles_Wait", resourceCulture);
            }
        }
        
        public static string CollectSupportFilesLabel {
            get {
                return ResourceManager.GetString("CollectSupportFilesLabel", resourceCulture);
            }
        }
        
        public static string ContactInformation {
            get {
                return ResourceManager.GetString("ContactInformation", resourceCulture);
            }
        }
        
        public static string Error_ApplicationNotFound {
            get {
                return ResourceManager.GetString("Error_ApplicationNotFound", resourceCulture);
            }
        }
        
        public static string Error_Cancel_Error {
            get {
                return ResourceManager.GetString("Error_Cancel_Error", resourceCulture);
            }
        }
        
        public static string Error_Cancel_NotFound {
            get {
                return ResourceManager.GetString("Error_Cancel_NotFound", resourceCulture);
            }
        }
        
        public static string Error_DataConsistency {
            get {
                return ResourceManager.GetString("Error_DataConsistency", resourceCulture);
            }
        }
        
        public static string Error_Details_Service_Unavailable {
            get {
                return ResourceManager.GetString("Error_Details_Service_Unavailable", resourceCulture);
            }
        }
        
        public static string Error_Install_AppAlreadyInstalled {
            get {
                return ResourceManager.GetString("Error_Install_AppAlreadyInstalled", resourceCulture);
            }
        }
        
        public static string Error_Install_AppChannelInvalid {
            get {
                return ResourceManager.GetString("Error_Install_AppChannelInvalid", resourceCulture);
            }
        }
        
        public static string Error_Install_AppManifestNotFound {
            get {
                return ResourceManager.GetString("Error_Install_AppManifestNotFound", resourceCulture);
            }
        }
        
        public static string Error_Install_AppNameInvalid {
            get {
                return ResourceManager.GetString("Error_Install_AppNameInvalid", resourceCulture);
            }
        }
        
        public static string Error_Install_AppVersionInvalid {
            get {
                return ResourceManager.GetString("Error_Install_AppVersionInvalid", resourceCulture);
            }
        }
        
        public static string Error_Install_Cancel {
            get {
                return ResourceManager.GetString("Error_Install_Cancel", resourceCulture);
            }
        }
        
        public static string Error_Install_DeprecatedSetupStillInstalled {
            get {
                return ResourceManager.GetString("Error_Install_DeprecatedSetupStillInstalled", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedAddingAppToRegistry {
            get {
                return ResourceManager.GetString("Error_Install_FailedAddingAppToRegistry", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedCreatingShortcuts {
            get {
                return ResourceManager.GetString("Error_Install_FailedCreatingShortcuts", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedDueToProcessesRunning {
            get {
                return ResourceManager.GetString("Error_Install_FailedDueToProcessesRunning", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedGeneric {
            get {
                return ResourceManager.GetString("Error_Install_FailedGeneric", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedLinkingToVersion {
            get {
                return ResourceManager.GetString("Error_Install_FailedLinkingToVersion", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedRemovingAppFromRegistry {
            get {
                return ResourceManager.GetString("Error_Install_FailedRemovingAppFromRegistry", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedRemovingShortcuts {
            get {
                return ResourceManager.GetString("Error_Install_FailedRemovingShortcuts", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedRemovingWindowsService {
            get {
                return ResourceManager.GetString("Error_Install_FailedRemovingWindowsService", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedStartingWindowsService {
            get {
                return ResourceManager.GetString("Error_Install_FailedStartingWindowsService", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToCreateVersionFolder {
            get {
                return ResourceManager.GetString("Error_Install_FailedToCreateVersionFolder", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToDownloadFiles {
            get {
                return ResourceManager.GetString("Error_Install_FailedToDownloadFiles", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToInstallFonts {
            get {
                return ResourceManager.GetString("Error_Install_FailedToInstallFonts", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToInstallPreRequisites {
            get {
                return ResourceManager.GetString("Error_Install_FailedToInstallPreRequisites", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToInstallRelatedApps {
            get {
                return ResourceManager.GetString("Error_Install_FailedToInstallRelatedApps", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToRemoveApp {
            get {
                return ResourceManager.GetString("Error_Install_FailedToRemoveApp", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToRemoveOrphanFiles {
            get {
                return ResourceManager.GetString("Error_Install_FailedToRemoveOrphanFiles", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToRemovePreRequisites {
            get {
                return ResourceManager.GetString("Error_Install_FailedToRemovePreRequisites", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToRemoveRelatedAppsLink {
            get {
                return ResourceManager.GetString("Error_Install_FailedToRemoveRelatedAppsLink", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToRemoveVersionFolder {
            get {
                return ResourceManager.GetString("Error_Install_FailedToRemoveVersionFolder", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedToStopWindowsService {
            get {
                return ResourceManager.GetString("Error_Install_FailedToStopWindowsService", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedUnlinkingVersion {
            get {
                return ResourceManager.GetString("Error_Install_FailedUnlinkingVersion", resourceCulture);
            }
        }
        
        public static string Error_Install_FailedUpdatingFirewallRules {
            get {
                return ResourceManager.GetString("Error_Install_FailedUpdatingFirewallRules", resourceCulture);
            }
        }
        
        public static string Error_Install_OngoingOperation {
            get {
                return ResourceManager.GetString("Error_Install_OngoingOperation", resourceCulture);
            }
        }
        
        public static string Error_Install_PreRequisitesRequireRestart {
            get {
                return ResourceManager.GetString("Error_Install_PreRequisitesRequireRestart", resourceCulture);
            }
        }
        
        public static string Error_Install_RelatedAppsRequirementsNotStaged {
            get {
                return ResourceManager.GetString("Error_Install_RelatedAppsRequirementsNotStaged", resourceCulture);
            }
        }
        
        public static string Error_Install_RestartRequired {
            get {
                return ResourceManager.GetString("Error_Install_RestartRequired", resourceCulture);
            }
        }
        
        public static string Error_Install_VersionDowngradeRejected {
            get {
                return ResourceManager.GetString("Error_Install_VersionDowngradeRejected", resourceCulture);
            }
        }
        
        public static string Error_OnGoingOperation {
            get {
                return ResourceManager.GetString("Error_OnGoingOperation", resourceCulture);
            }
        }
        
        public static string Error_Repair_AppIsNotInstalled {
            get {
                return ResourceManager.GetString("Error_Repair_AppIsNotInstalled", resourceCulture);
            }
        }
        
        public static string Error_Repair_AppIsRunning {
            get {
                return ResourceManager.GetString("Error_Repair_AppIsRunning", resourceCulture);
            }
        }
        
        public static string Error_Repair_AppNameInvalid {
            get {
                return ResourceManager.GetString("Error_Repair_AppNameInvalid", resourceCulture);
            }
        }
        
        public static string Error_Repair_FailedGeneric {
            get {
                return ResourceManager.GetString("Error_Repair_FailedGeneric", resourceCulture);
            }
        }
        
        public static string Error_Repair_HealingIsRunning {
            get {
                return ResourceManager.GetString("Error_Repair_HealingIsRunning", resourceCulture);
            }
        }
        
        public static string Error_Repair_OngoingOperation {
            get {
                return ResourceManager.GetString("Error_Repair_OngoingOperation", resourceCulture);
            }
        }
        
        public static string Error_Repair_VersionIsMandatoryWhenChannelIsSet {
            get {
                return ResourceManager.GetString("Error_Repair_VersionIsMandatoryWhenChannelIsSet", resourceCulture);
            }
        }
        
        public static string Error_Repair_VersionIsNotInstalled {
            get {
                return ResourceManager.GetString("Error_Repair_VersionIsNotInstalled", resourceCulture);
            }
        }
        
        public static string Error_ResourceNotFound {
            get {
                return ResourceManager.GetString("Error_ResourceNotFound", resourceCulture);
            }
        }
        
        public static string Error_Run_Application {
            get {
                return ResourceManager.GetString("Error_Run_Application", resourceCulture);
            }
        }
        
        public static string Error_Service_Unavailable {
            get {
                return ResourceManager.GetString("Error_Service_Unavailable", resourceCulture);
            }
        }
        
        public static string Error_Service_Unavailable_Details {
            get {
                return ResourceManager.GetString("Error_Service_Unavailable_Details", resourceCulture);
            }
        }
        
        public static string Error_Uninstall_AppIsRunning {
            get {
                return ResourceManager.GetString("Error_Uninstall_AppIsRunning", resourceCulture);
            }
        }
        
        public static string Error_Uninstall_AppNameInvalid {
            get {
                return ResourceManager.GetString("Error_Uninstall_AppNameInvalid", resourceCulture);
            }
        }
        
        public static string Error_Uninstall_AppNotFound {
            get {
                return ResourceManager.GetString("Error_Uninstall_AppNotFound", resourceCulture);
            }
        }
        
        public static string Error_Uninstall_ExistsAppsThatDependOnIt {
            get {
                return ResourceManager.GetString("Error_Uninstall_ExistsAppsThatDependOnIt", resourceCulture);
            }
        }
        
        public static string Error_Uninstall_FailedGeneric {
            get {
                return ResourceManager.GetString("Error_Uninstall_FailedGeneric", resourceCulture);
            }
        }
        
        public static string Error_Uninstall_NoVersionInstalled {
            get {
                return ResourceManager.GetString("Error_Uninstall_NoVersionInstalled", resourceCulture);
            }
        }
        
        public static string Error_Uninstall_OngoingOperation {
            get {
                return ResourceManager.GetString("Error_Uninstall_OngoingOperation", resourceCulture);
            }
        }
        
        public static string Error_Update_Cancel {
            get {
                return ResourceManager.GetString("Error_Update_Cancel", resourceCulture);
            }
        }
        
        public static string Error_Update_FailedGeneric {
            get {
                return ResourceManager.GetString("Error_Update_FailedGeneric", resourceCulture);
            }
        }
        
        public static string Error_Update_OngoingOperation {
            get {
                return ResourceManager.GetString("Error_Update_OngoingOperation", resourceCulture);
            }
        }
        
        public static string Error_Update_RestartRequired {
            get {
                return ResourceManager.GetString("Error_Update_RestartRequired", resourceCulture);
            }
        }
        
        public static string Error_Uri_UnableToOpen {
            get {
                return ResourceManager.GetString("Error_Uri_UnableToOpen", resourceCulture);
            }
        }
        
        public static string In {
            get {
                return ResourceManager.GetString("In", resourceCulture);
            }
        }
        
        public static string InTouch_Repair_Tooltip {
            get {
                return ResourceManager.GetString("InTouch_Repair_Tooltip", resourceCulture);
            }
        }
        
        public static string InTouch_Uninstall_Tooltip {
            get {
                return ResourceManager.GetString("InTouch_Uninstall_Tooltip", resourceCulture);
            }
        }
        
        public static string InTouchService_Down {
            get {
                return ResourceManager.GetString("InTouchService_Down", resourceCulture);
            }
        }
        
        public static string JumpListCategory_Recent {
            get {
                return ResourceManager.GetString("JumpListCategory_Recent", resourceCulture);
            }
        }
        
        public static string JumpListCategory_Tasks {
            get {
                return ResourceManager.GetString("JumpListCategory_Tasks", resourceCulture);
            }
        }
        
        public static string Maintenance {
            get {
                return ResourceManager.GetString("Maintenance", resourceCulture);
            }
        }
        
        public static string MonitorSource_Healing {
            get {
                return ResourceManager.GetString("MonitorSource_Healing", resourceCulture);
            }
        }
        
        public static string MonitorSource_Server {
            get {
                return ResourceManager.GetString("MonitorSource_Server", resourceCulture);
            }
        }
        
        public static string MonitorSource_Service {
            get {
                return ResourceManager.GetString("MonitorSource_Service", resourceCulture);
            }
        }
        
        public static string Offline_Indicator {
            get {
                return ResourceManager.GetString("Offline_Indicator", resourceCulture);
            }
        }
        
        public static string OperationContext_Healing {
            get {
                return ResourceManager.GetString("OperationContext_Healing", resourceCulture);
            }
        }
        
        public static string OperationContext_Install {
            get {
                return ResourceManager.GetString("OperationContext_Install", resourceCulture);
            }
        }
        
        public static string OperationContext_Repair {
            get {
                return ResourceManager.GetString("OperationContext_Repair", resourceCulture);
            }
        }
        
        public static string OperationContext_Resume {
            get {
                return ResourceManager.GetString("OperationContext_Resume", resourceCulture);
            }
        }
        
        public static string OperationContext_Uninstall {
            get {
                return ResourceManager.GetString("OperationContext_Uninstall", resourceCulture);
            }
        }
        
        public static string OperationContext_Update {
            get {
                return ResourceManager.GetString("OperationContext_Update", resourceCulture);
            }
        }
        
        public static string OptIn_Collect_Header {
            get {
                return ResourceManager.GetString("OptIn_Collect_Header", resourceCulture);
            }
        }
        
        public static string OptIn_Collect_Text {
            get {
                return ResourceManager.GetString("OptIn_Collect_Text", resourceCulture);
            }
        }
        
        public static string OptIn_Header {
            get {
                return ResourceManager.GetString("OptIn_Header", resourceCulture);
            }
        }
        
        public static string OptIn_Option_Disable {
            get {
                return ResourceManager.GetString("OptIn_Option_Disable", resourceCulture);
            }
        }
        
        public static string OptIn_Option_No {
            get {
                return ResourceManager.GetString("OptIn_Option_No", resourceCulture);
            }
        }
        
        public static string OptIn_Option_Yes {
            get {
                return ResourceManager.GetString("OptIn_Option_Yes", resourceCulture);
            }
        }
        
        public static string OptIn_Privacy_Header {
            get {
                return ResourceManager.GetString("OptIn_Privacy_Header", resourceCulture);
            }
        }
        
        public static string OptIn_Privacy_Text {
            get {
                return ResourceManager.GetString("OptIn_Privacy_Text", resourceCulture);
            }
        }
        
        public static string OptIn_Question_Employees {
            get {
                return ResourceManager.GetString("OptIn_Question_Employees", resourceCulture);
            }
        }
        
        public static string OptIn_Question_PreRelease {
            get {
                return ResourceManager.GetString("OptIn_Question_PreRelease", resourceCulture);
            }
        }
        
        public static string OptIn_Question_Title {
            get {
                return ResourceManager.GetString("OptIn_Question_Title", resourceCulture);
            }
        }
        
        public static string OptIn_ReadMore {
            get {
                return ResourceManager.GetString("OptIn_ReadMore", resourceCulture);
            }
        }
        
        public static string OptIn_Text {
            get {
                return ResourceManager.GetString("OptIn_Text", resourceCulture);
            }
        }
        
        public static string OptIn_ThankYou_Header {
            get {
                return ResourceManager.GetString("OptIn_ThankYou_Header", resourceCulture);
            }
        }
        
        public static string OptIn_ThankYou_Text {
            get {
                return ResourceManager.GetString("OptIn_ThankYou_Text", resourceCulture);
            }
        }
        
        public static string Optin_Title {
            get {
                return ResourceManager.GetString("Optin_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Abort {
            get {
                return ResourceManager.GetString("Prompt_Abort", resourceCulture);
            }
        }
        
        public static string Prompt_AdminPrivileges_Confirmation_Message {
            get {
                return ResourceManager.GetString("Prompt_AdminPrivileges_Confirmation_Message", resourceCulture);
            }
        }
        
        public static string Prompt_AdminPrivileges_Confirmation_Title {
            get {
                return ResourceManager.GetString("Prompt_AdminPrivileges_Confirmation_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Apply {
            get {
                return ResourceManager.GetString("Prompt_Apply", resourceCulture);
            }
        }
        
        public static string Prompt_Cancel {
            get {
                return ResourceManager.GetString("Prompt_Cancel", resourceCulture);
            }
        }
        
        public static string Prompt_Cancel_Title {
            get {
                return ResourceManager.GetString("Prompt_Cancel_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Close {
            get {
                return ResourceManager.GetString("Prompt_Close", resourceCulture);
            }
        }
        
        public static string Prompt_Continue {
            get {
                return ResourceManager.GetString("Prompt_Continue", resourceCulture);
            }
        }
        
        public static string Prompt_Error {
            get {
                return ResourceManager.GetString("Prompt_Error", resourceCulture);
            }
        }
        
        public static string Prompt_Error_Title {
            get {
                return ResourceManager.GetString("Prompt_Error_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Ignore {
            get {
                return ResourceManager.GetString("Prompt_Ignore", resourceCulture);
            }
        }
        
        public static string Prompt_Information {
            get {
                return ResourceManager.GetString("Prompt_Information", resourceCulture);
            }
        }
        
        public static string Prompt_Information_Title {
            get {
                return ResourceManager.GetString("Prompt_Information_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Install_Title {
            get {
                return ResourceManager.GetString("Prompt_Install_Title", resourceCulture);
            }
        }
        
        public static string Prompt_No {
            get {
                return ResourceManager.GetString("Prompt_No", resourceCulture);
            }
        }
        
        public static string Prompt_Ok {
            get {
                return ResourceManager.GetString("Prompt_Ok", resourceCulture);
            }
        }
        
        public static string Prompt_Question {
            get {
                return ResourceManager.GetString("Prompt_Question", resourceCulture);
            }
        }
        
        public static string Prompt_Repair_Confirmation_Message {
            get {
                return ResourceManager.GetString("Prompt_Repair_Confirmation_Message", resourceCulture);
            }
        }
        
        public static string Prompt_Repair_Confirmation_Title {
            get {
                return ResourceManager.GetString("Prompt_Repair_Confirmation_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Repair_Title {
            get {
                return ResourceManager.GetString("Prompt_Repair_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Retry {
            get {
                return ResourceManager.GetString("Prompt_Retry", resourceCulture);
            }
        }
        
        public static string Prompt_Success {
            get {
                return ResourceManager.GetString("Prompt_Success", resourceCulture);
            }
        }
        
        public static string Prompt_Uninstall_Confirmation_Message {
            get {
                return ResourceManager.GetString("Prompt_Uninstall_Confirmation_Message", resourceCulture);
            }
        }
        
        public static string Prompt_Uninstall_Confirmation_Title {
            get {
                return ResourceManager.GetString("Prompt_Uninstall_Confirmation_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Uninstall_Title {
            get {
                return ResourceManager.GetString("Prompt_Uninstall_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Update_Title {
            get {
                return ResourceManager.GetString("Prompt_Update_Title", resourceCulture);
            }
        }
        
        public static string Prompt_UpdateToUnentitledVersion {
            get {
                return ResourceManager.GetString("Prompt_UpdateToUnentitledVersion", resourceCulture);
            }
        }
        
        public static string Prompt_Warning {
            get {
                return ResourceManager.GetString("Prompt_Warning", resourceCulture);
            }
        }
        
        public static string Prompt_Warning_Title {
            get {
                return ResourceManager.GetString("Prompt_Warning_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Yes {
            get {
                return ResourceManager.GetString("Prompt_Yes", resourceCulture);
            }
        }
        
        public static string RebootOnFailurePromptMessage {
            get {
                return ResourceManager.GetString("RebootOnFailurePromptMessage", resourceCulture);
            }
        }
        
        public static string RebootOnFailurePromptTitle {
            get {
                return ResourceManager.GetString("RebootOnFailurePromptTitle", resourceCulture);
            }
        }
        
        public static string RebootPromptTitle {
            get {
                return ResourceManager.GetString("RebootPromptTitle", resourceCulture);
            }
        }
        
        public static string RefreshCatalogue_Connecting {
            get {
                return ResourceManager.GetString("RefreshCatalogue_Connecting", resourceCulture);
            }
        }
        
        public static string RefreshCatalogue_Error {
            get {
                return ResourceManager.GetString("RefreshCatalogue_Error", resourceCulture);
            }
        }
        
        public static string RefreshCatalogue_FailToLoadAvailableProductLines {
            get {
                return ResourceManager.GetString("RefreshCatalogue_FailToLoadAvailableProductLines", resourceCulture);
            }
        }
        
        public static string RefreshCatalogue_FailToLoadCatalog {
            get {
                return ResourceManager.GetString("RefreshCatalogue_FailToLoadCatalog", resourceCulture);
            }
        }
        
        public static string RefreshCatalogue_FailToLoadLicenses {
            get {
                return ResourceManager.GetString("RefreshCatalogue_FailToLoadLicenses", resourceCulture);
            }
        }
        
        public static string RefreshCatalogue_Success {
            get {
                return ResourceManager.GetString("RefreshCatalogue_Success", resourceCulture);
            }
        }
        
        public static string Resources_Application_UninstallMessages_Finish {
            get {
                return ResourceManager.GetString("Resources.Application_UninstallMessages_Finish", resourceCulture);
            }
        }
        
        public static string RestartServiceCommand_Error {
            get {
                return ResourceManager.GetString("RestartServiceCommand_Error", resourceCulture);
            }
        }
        
        public static string RestartServiceCommand_Progress {
            get {
                return ResourceManager.GetString("RestartServiceCommand_Progress", resourceCulture);
            }
        }
        
        public static string RestartServiceCommand_Title {
            get {
                return ResourceManager.GetString("RestartServiceCommand_Title", resourceCulture);
            }
        }
        
        public static string RunCommand_Error {
            get {
                return ResourceManager.GetString("RunCommand_Error", resourceCulture);
            }
        }
        
        public static string RunCommand_Progress {
            get {
                return ResourceManager.GetString("RunCommand_Progress", resourceCulture);
            }
        }
        
        public static string RunCommand_Title {
            get {
                return ResourceManager.GetString("RunCommand_Title", resourceCulture);
            }
        }
        
        public static string SearchBarPlaceholderText {
            get {
                return ResourceManager.GetString("SearchBarPlaceholderText", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string Settings_AutoUpdates {
            get {
                return ResourceManager.GetString("Settings_AutoUpdates", resourceCulture);
            }
        }
        
        public static string Settings_AutoUpdates_Description {
            get {
                return ResourceManager.GetString("Settings_AutoUpdates_Description", resourceCulture);
            }
        }
        
        public static string Settings_Channel {
            get {
                return ResourceManager.GetString("Settings_Channel", resourceCulture);
            }
        }
        
        public static string Settings_Description {
            get {
                return ResourceManager.GetString("Settings_Description", resourceCulture);
            }
        }
        
        public static string Settings_InvalidFilesHealing {
            get {
                return ResourceManager.GetString("Settings_InvalidFilesHealing", resourceCulture);
            }
        }
        
        public static string Settings_OrphanFilesHealing {
            get {
                return ResourceManager.GetString("Settings_OrphanFilesHealing", resourceCulture);
            }
        }
        
        public static string Settings_RepositoryFilesHealing {
            get {
                return ResourceManager.GetString("Settings_RepositoryFilesHealing", resourceCulture);
            }
        }
        
        public static string Settings_SelectLanguage {
            get {
                return ResourceManager.GetString("Settings_SelectLanguage", resourceCulture);
            }
        }
        
        public static string Settings_Title {
            get {
                return ResourceManager.GetString("Settings_Title", resourceCulture);
            }
        }
        
        public static string Settings_UpdateNotifications {
            get {
                return ResourceManager.GetString("Settings_UpdateNotifications", resourceCulture);
            }
        }
        
        public static string Settings_UseCaching {
            get {
                return ResourceManager.GetString("Settings_UseCaching", resourceCulture);
            }
        }
        
        public static string StepProgress_AddAppToRegistry {
            get {
                return ResourceManager.GetString("StepProgress_AddAppToRegistry", resourceCulture);
            }
        }
        
        public static string StepProgress_AddPostInstallHooks {
            get {
                return ResourceManager.GetString("StepProgress_AddPostInstallHooks", resourceCulture);
            }
        }
        
        public static string StepProgress_ApplyRetentionPolicy {
            get {
                return ResourceManager.GetString("StepProgress_ApplyRetentionPolicy", resourceCulture);
            }
        }
        
        public static string StepProgress_CheckRestartRequirement {
            get {
                return ResourceManager.GetString("StepProgress_CheckRestartRequirement", resourceCulture);
            }
        }
        
        public static string StepProgress_CreateNewVersionFolder {
            get {
                return ResourceManager.GetString("StepProgress_CreateNewVersionFolder", resourceCulture);
            }
        }
        
        public static string StepProgress_CreateShortcuts {
            get {
                return ResourceManager.GetString("StepProgress_CreateShortcuts", resourceCulture);
            }
        }
        
        public static string StepProgress_DownloadFilesFromManifest {
            get {
                return ResourceManager.GetString("StepProgress_DownloadFilesFromManifest", resourceCulture);
            }
        }
        
        public static string StepProgress_HealRepository {
            get {
                return ResourceManager.GetString("StepProgress_HealRepository", resourceCulture);
            }
        }
        
        public static string StepProgress_HealRunningOperations {
            get {
                return ResourceManager.GetString("StepProgress_HealRunningOperations", resourceCulture);
            }
        }
        
        public static string StepProgress_InstallFonts {
            get {
                return ResourceManager.GetString("StepProgress_InstallFonts", resourceCulture);
            }
        }
        
        public static string StepProgress_InstallPreRequisites {
            get {
                return ResourceManager.GetString("StepProgress_InstallPreRequisites", resourceCulture);
            }
        }
        
        public static string StepProgress_InstallRelatedApps {
            get {
                return ResourceManager.GetString("StepProgress_InstallRelatedApps", resourceCulture);
            }
        }
        
        public static string StepProgress_InstallWindowsService {
            get {
                return ResourceManager.GetString("StepProgress_InstallWindowsService", resourceCulture);
            }
        }
        
        public static string StepProgress_NoOp {
            get {
                return ResourceManager.GetString("StepProgress_NoOp", resourceCulture);
            }
        }
        
        public static string StepProgress_PrepareToInstall {
            get {
                return ResourceManager.GetString("StepProgress_PrepareToInstall", resourceCulture);
            }
        }
        
        public static string StepProgress_PrepareToStage {
            get {
                return ResourceManager.GetString("StepProgress_PrepareToStage", resourceCulture);
            }
        }
        
        public static string StepProgress_PrepareToUninstall {
            get {
                return ResourceManager.GetString("StepProgress_PrepareToUninstall", resourceCulture);
            }
        }
        
        public static string StepProgress_PurgeInvalidFiles {
            get {
                return ResourceManager.GetString("StepProgress_PurgeInvalidFiles", resourceCulture);
            }
        }
        
        public static string StepProgress_PurgeOrphanFiles {
            get {
                return ResourceManager.GetString("StepProgress_PurgeOrphanFiles", resourceCulture);
            }
        }
        
        public static string StepProgress_RemoveAppFromRegistry {
            get {
                return ResourceManager.GetString("StepProgress_RemoveAppFromRegistry", resourceCulture);
            }
        }
        
        public static string StepProgress_RemoveFirewallRules {
            get {
                return ResourceManager.GetString("StepProgress_RemoveFirewallRules", resourceCulture);
            }
        }
        
        public static string StepProgress_RemoveFonts {
            get {
                return ResourceManager.GetString("StepProgress_RemoveFonts", resourceCulture);
            }
        }
        
        public static string StepProgress_RemoveInstalledApp {
            get {
                return ResourceManager.GetString("StepProgress_RemoveInstalledApp", resourceCulture);
            }
        }
        
        public static string StepProgress_RemoveOrphanFiles {
            get {
                return ResourceManager.GetString("StepProgress_RemoveOrphanFiles", resourceCulture);
            }
        }
        
        public static string StepProgress_RemovePostInstallHooks {
            get {
                return ResourceManager.GetString("StepProgress_RemovePostInstallHooks", resourceCulture);
            }
        }
        
        public static string StepProgress_RemovePreRequisitesLog {
            get {
                return ResourceManager.GetString("StepProgress_RemovePreRequisitesLog", resourceCulture);
            }
        }
        
        public static string StepProgress_RemoveRelatedAppsLink {
            get {
                return ResourceManager.GetString("StepProgress_RemoveRelatedAppsLink", resourceCulture);
            }
        }
        
        public static string StepProgress_RemoveShortcuts {
            get {
                return ResourceManager.GetString("StepProgress_RemoveShortcuts", resourceCulture);
            }
        }
        
        public static string StepProgress_RemoveStagedApp {
            get {
                return ResourceManager.GetString("StepProgress_RemoveStagedApp", resourceCulture);
            }
        }
        
        public static string StepProgress_RemoveVersionFolder {
            get {
                return ResourceManager.GetString("StepProgress_RemoveVersionFolder", resourceCulture);
            }
        }
        
        public static string StepProgress_RemoveWindowsService {
            get {
                return ResourceManager.GetString("StepProgress_RemoveWindowsService", resourceCulture);
            }
        }
        
        public static string StepProgress_ResumePendingRestarts {
            get {
                return ResourceManager.GetString("StepProgress_ResumePendingRestarts", resourceCulture);
            }
        }
        
        public static string StepProgress_SoftLinkVersionFolder {
            get {
                return ResourceManager.GetString("StepProgress_SoftLinkVersionFolder", resourceCulture);
            }
        }
        
        public static string StepProgress_StopAutoUpdates {
            get {
                return ResourceManager.GetString("StepProgress_StopAutoUpdates", resourceCulture);
            }
        }
        
        public static string StepProgress_UnlinkVersion {
            get {
                return ResourceManager.GetString("StepProgress_UnlinkVersion", resourceCulture);
            }
        }
        
        public static string StepProgress_UpdateApplications {
            get {
                return ResourceManager.GetString("StepProgress_UpdateApplications", resourceCulture);
            }
        }
        
        public static string StepProgress_UpdateFirewallRules {
            get {
                return ResourceManager.GetString("StepProgress_UpdateFirewallRules", resourceCulture);
            }
        }
        
        public static string StepProgress_WaitTillNextUpdate {
            get {
                return ResourceManager.GetString("StepProgress_WaitTillNextUpdate", resourceCulture);
            }
        }
        
        public static string SystemInformation_Health {
            get {
                return ResourceManager.GetString("SystemInformation_Health", resourceCulture);
            }
        }
        
        public static string SystemInformation_Help {
            get {
                return ResourceManager.GetString("SystemInformation_Help", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Details {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Details", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Error {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Error", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Healing {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Healing", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Healing_Description {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Healing_Description", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Healing_Error {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Healing_Error", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_MessagingBroker {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_MessagingBroker", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_MessagingBroker_Description {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_MessagingBroker_Description", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_MessagingBroker_Error {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_MessagingBroker_Error", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Server {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Server", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Server_Description {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Server_Description", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Server_Error {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Server_Error", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Service {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Service", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Service_Description {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Service_Description", resourceCulture);
            }
        }
        
        public static string SystemInformation_MonitorStatus_Service_Error {
            get {
                return ResourceManager.GetString("SystemInformation_MonitorStatus_Service_Error", resourceCulture);
            }
        }
        
        public static string SystemInformation_Release_Notes {
            get {
                return ResourceManager.GetString("SystemInformation_Release_Notes", resourceCulture);
            }
        }
        
        public static string SystemInformation_TroubleShooting {
            get {
                return ResourceManager.GetString("SystemInformation_TroubleShooting", resourceCulture);
            }
        }
        
        public static string SystemInformation_Version {
            get {
                return ResourceManager.GetString("SystemInformation_Version", resourceCulture);
            }
        }
        
        public static string SystemInformationFileType {
            get {
                return ResourceManager.GetString("SystemInformationFileType", resourceCulture);
            }
        }
        
        public static string TileError_Install {
            get {
                return ResourceManager.GetString("TileError_Install", resourceCulture);
            }
        }
        
        public static string TileError_Repair {
            get {
                return ResourceManager.GetString("TileError_Repair", resourceCulture);
            }
        }
        
        public static string TileError_Uninstall {
            get {
                return ResourceManager.GetString("TileError_Uninstall", resourceCulture);
            }
        }
        
        public static string TileError_Update {
            get {
                return ResourceManager.GetString("TileError_Update", resourceCulture);
            }
        }
        
        public static string TilePromptErrorTitle_Install {
            get {
                return ResourceManager.GetString("TilePromptErrorTitle_Install", resourceCulture);
            }
        }
        
        public static string TilePromptErrorTitle_Repair {
            get {
                return ResourceManager.GetString("TilePromptErrorTitle_Repair", resourceCulture);
            }
        }
        
        public static string TilePromptErrorTitle_Uninstall {
            get {
                return ResourceManager.GetString("TilePromptErrorTitle_Uninstall", resourceCulture);
            }
        }
        
        public static string TilePromptErrorTitle_Update {
            get {
                return ResourceManager.GetString("TilePromptErrorTitle_Update", resourceCulture);
            }
        }
        
        public static string ToggleButtonOff {
            get {
                return ResourceManager.GetString("ToggleButtonOff", resourceCulture);
            }
        }
        
        public static string ToggleButtonOn {
            get {
                return ResourceManager.GetString("ToggleButtonOn", resourceCulture);
            }
        }
        
        public static string TrayIcon_Tooltips_AllOk {
            get {
                return ResourceManager.GetString("TrayIcon_Tooltips_AllOk", resourceCulture);
            }
        }
        
        public static string TrayIcon_Tooltips_Healing {
            get {
                return ResourceManager.GetString("TrayIcon_Tooltips_Healing", resourceCulture);
            }
        }
        
        public static string TrayIcon_Tooltips_ServerDown {
            get {
                return ResourceManager.GetString("TrayIcon_Tooltips_ServerDown", resourceCulture);
            }
        }
        
        public static string TrayIcon_Tooltips_ServiceDown {
            get {
                return ResourceManager.GetString("TrayIcon_Tooltips_ServiceDown", resourceCulture);
            }
        }
        
        public static string UninstallPromptTitle {
            get {
                return ResourceManager.GetString("UninstallPromptTitle", resourceCulture);
            }
        }
        
        public static string UpdateAvailable {
            get {
                return ResourceManager.GetString("UpdateAvailable", resourceCulture);
            }
        }
        
        public static string UpdateNotification_Message {
            get {
                return ResourceManager.GetString("UpdateNotification_Message", resourceCulture);
            }
        }
        
        public static string UpdateNotification_Title {
            get {
                return ResourceManager.GetString("UpdateNotification_Title", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
    }
}
