/*
 * Exit-code enums for the host processes, with Success equal to 0 in each. HostExitCode and
 * ServiceHostExitCode give every value explicitly. The others number implicitly, so inserting,
 * removing or reordering a member shifts the numeric code of every member after it.
 */
namespace InTouch.Service.Host;

public enum ExpungeHostExitCode
{
    /// <summary>
    /// Numbering runs from here by one per member: Canceled is 1 and FailedRemovingWindowsService
    /// is 11.
    /// </summary>
    Success = 0,
    Canceled,
    FailedUnexpectedly,
    ExistsAppsInstalled,
    OnGoingOperation,
    FailedToRemoveApp,
    FailedToRemoveOrphanFiles,
    FailedToRemovePreRequisites,
    FailedUnlinkingVersion,
    FailedRemovingShortcuts,
    FailedRemovingAppFromRegistry,
    FailedRemovingWindowsService,
}

public enum HostExitCode
{
    Success = 0,
    /// <summary>
    /// Failures here are negative, unlike the positive codes of the other enums.
    /// </summary>
    UnexpectedFailure = -1,
    MigrationsFailed = -2,
}

public enum RepairHostExitCode
{
    Success = 0,
    Canceled,
    FailedUnexpectedly,
    FailedServiceIsRunning,
    FailedToGetManifest,
    FailedToInstallRelatedApps,
    FailedToDownloadFiles,
    FailedToInstallPreRequisites,
    FailedLinkingToVersion,
    FailedCreatingShortcuts,
    FailedAddingAppToRegistry,
    FailedStartingWindowsService,
    FailedToCreateVersionFolder,
    PreRequisitesRequireRestart,
    /// <summary>
    /// FailedToApplyRetentionPolicy is 14 here but 20 in SetupHostExitCode and 27 in
    /// SetupAsAdminHostExitCode, so equal names do not mean equal numbers across these enums.
    /// </summary>
    FailedToApplyRetentionPolicy,
    FailedToInstallFonts,
    FailedUpdatingFirewallRules,
    FailedPostInstallHooks,

    // Names the repair tool uses for the same codes.
    FailedPrerequisiteNotMet = FailedServiceIsRunning,
    /// <summary>
    /// A member added after these aliases without an initializer would take 5, the value of
    /// FailedToInstallRelatedApps. ToString on an aliased value may return either name.
    /// </summary>
    FailedManifestNotFound = FailedToGetManifest,
}

public enum ServiceHostExitCode
{
    Success = 0,
    /// <summary>
    /// Explicit values fix each code regardless of member order.
    /// </summary>
    AbnormalExit = 1,
    SudoRequired = 2,
    ServiceNotInstalled = 3,
    StartServiceFailed = 4,
    StopServiceFailed = 5,
    ServiceAlreadyRunning = 6,
    UnhandledServiceException = 7,
    ServiceNotRunning = 8,
    SendCommandFailed = 9,
    NotRunningOnWindows = 10
}

public enum SetupAsAdminHostExitCode
{
    Success = 0,
    Canceled,
    FailedUnexpectedly,
    FailedServiceIsRunning,
    ArgsInvalid,
    AlreadyInstalled,
    HigherVersionAlreadyInstalled,
    ManifestNotFound,
    VersionDowngradeRejected,
    RestartRequired,
    OnGoingOperation,
    FailedToInstallRelatedApps,
    FailedToDownloadFiles,
    FailedToInstallPreRequisites,
    FailedLinkingToVersion,
    FailedCreatingShortcuts,
    FailedAddingAppToRegistry,
    FailedStartingWindowsService,
    FailedToCreateVersionFolder,
    PreRequisitesRequireRestart,
    /// <summary>
    /// Up to PreRequisitesRequireRestart (19), this enum matches SetupHostExitCode value for value,
    /// and from here on they diverge.
    /// </summary>
    AppIsNotInstalled,
    VersionIsNotInstalled,
    AppIsRunning,
    HealingIsRunning,
    AppNotFound,
    NoVersionInstalled,
    ExistsAppsThatDependOnIt,
    FailedToApplyRetentionPolicy,
    FailedToInstallFonts,
    FailedUpdatingFirewallRules,
    FailedPostInstallHooks,
    FailedToRemoveApp,
    FailedToRemoveOrphanFiles,
    FailedToRemovePreRequisites,
    FailedUnlinkingVersion,
    FailedRemovingShortcuts,
    FailedRemovingAppFromRegistry,
    FailedRemovingWindowsService,
    FailedToRemoveRelatedAppsLink,
    FailedToRemovePreRequisitesLog,
    FailedToRemoveFonts,
    FailedToRemoveStagedApp,
    FailedRemovingFirewallRules,
    FailedRemovingPostInstallHooks,
    FailedToRemoveVersionFolder,
}

public enum SetupHostExitCode
{
    Success = 0,
    Canceled,
    FailedUnexpectedly,
    FailedServiceIsRunning,
    ArgsInvalid,
    AlreadyInstalled,
    HigherVersionAlreadyInstalled,
    ManifestNotFound,
    VersionDowngradeRejected,
    RestartRequired,
    OnGoingOperation,
    FailedToInstallRelatedApps,
    FailedToDownloadFiles,
    FailedToInstallPreRequisites,
    FailedLinkingToVersion,
    FailedCreatingShortcuts,
    FailedAddingAppToRegistry,
    FailedStartingWindowsService,
    FailedToCreateVersionFolder,
    PreRequisitesRequireRestart,
    FailedToApplyRetentionPolicy,
    FailedToInstallFonts,
    FailedUpdatingFirewallRules,
    FailedPostInstallHooks,

    // Name the setup tool uses for the same code.
    ParentServiceIsRunning = FailedServiceIsRunning,
}
