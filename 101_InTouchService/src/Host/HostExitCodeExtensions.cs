/*
 * Translates the results of workflow operations and of install, repair and uninstall validations
 * into the exit-code enums that each host mode (repair, setup, setup-as-admin, expunge) reports.
 * Every method is one switch expression with one arm per handled input. Each ends in a discard arm
 * that throws ArgumentOutOfRangeException, so an input with no arm fails with an exception instead
 * of falling back to some default code. Matching is by enum member, not by number, so the integer
 * a host exits with is whatever the target enum assigns to that member. The setup host converts
 * its install validation result when it is not Ok, and converts the install operation's exit code
 * when the install finishes.
 */
using InTouch.DTO;
using InTouch.Workflows.MediatR.Queries;
using InTouch.Workflows.StateMachine;

namespace InTouch.Service.Host;

/// <summary>
/// Static and stateless: each conversion depends only on its argument, so the methods can be called
/// in any order.
/// </summary>
public static class HostExitCodeExtensions
{
    /// <summary>
    /// Covers the 16 install-side operation codes, Success through FailedPostInstallHooks, each
    /// mapped to the repair code of the same name. No removal code has an arm, so passing one here
    /// throws. For example, FailedToInstallFonts becomes RepairHostExitCode.FailedToInstallFonts,
    /// while FailedToRemoveFonts throws ArgumentOutOfRangeException.
    /// </summary>
    public static RepairHostExitCode ConvertToRepairHostExitCode(this OperationExitCodeEnum result)
        => result switch
        {
            OperationExitCodeEnum.Success => RepairHostExitCode.Success,
            OperationExitCodeEnum.Canceled => RepairHostExitCode.Canceled,
            OperationExitCodeEnum.FailedUnexpectedly => RepairHostExitCode.FailedUnexpectedly,
            OperationExitCodeEnum.FailedToInstallRelatedApps => RepairHostExitCode.FailedToInstallRelatedApps,
            OperationExitCodeEnum.FailedToDownloadFiles => RepairHostExitCode.FailedToDownloadFiles,
            OperationExitCodeEnum.FailedToInstallPreRequisites => RepairHostExitCode.FailedToInstallPreRequisites,
            OperationExitCodeEnum.FailedLinkingToVersion => RepairHostExitCode.FailedLinkingToVersion,
            OperationExitCodeEnum.FailedCreatingShortcuts => RepairHostExitCode.FailedCreatingShortcuts,
            OperationExitCodeEnum.FailedAddingAppToRegistry => RepairHostExitCode.FailedAddingAppToRegistry,
            OperationExitCodeEnum.FailedStartingWindowsService => RepairHostExitCode.FailedStartingWindowsService,
            OperationExitCodeEnum.FailedToCreateVersionFolder => RepairHostExitCode.FailedToCreateVersionFolder,
            OperationExitCodeEnum.PreRequisitesRequireRestart => RepairHostExitCode.PreRequisitesRequireRestart,
            OperationExitCodeEnum.FailedToApplyRetentionPolicy => RepairHostExitCode.FailedToApplyRetentionPolicy,
            OperationExitCodeEnum.FailedToInstallFonts => RepairHostExitCode.FailedToInstallFonts,
            OperationExitCodeEnum.FailedUpdatingFirewallRules => RepairHostExitCode.FailedUpdatingFirewallRules,
            OperationExitCodeEnum.FailedPostInstallHooks => RepairHostExitCode.FailedPostInstallHooks,
            _ => throw new ArgumentOutOfRangeException(nameof(result), result, null)
        };

    /// <summary>
    /// Has the same 16 arms as the repair mapping but targets SetupHostExitCode. SetupHostService
    /// applies it to the exit code of the install it runs and casts the result to int for the
    /// process exit. Removal codes throw here as well.
    /// </summary>
    public static SetupHostExitCode ConvertToSetupHostExitCode(this OperationExitCodeEnum result)
        => result switch
        {
            OperationExitCodeEnum.Success => SetupHostExitCode.Success,
            OperationExitCodeEnum.Canceled => SetupHostExitCode.Canceled,
            OperationExitCodeEnum.FailedUnexpectedly => SetupHostExitCode.FailedUnexpectedly,
            OperationExitCodeEnum.FailedToInstallRelatedApps => SetupHostExitCode.FailedToInstallRelatedApps,
            OperationExitCodeEnum.FailedToDownloadFiles => SetupHostExitCode.FailedToDownloadFiles,
            OperationExitCodeEnum.FailedToInstallPreRequisites => SetupHostExitCode.FailedToInstallPreRequisites,
            OperationExitCodeEnum.FailedLinkingToVersion => SetupHostExitCode.FailedLinkingToVersion,
            OperationExitCodeEnum.FailedCreatingShortcuts => SetupHostExitCode.FailedCreatingShortcuts,
            OperationExitCodeEnum.FailedAddingAppToRegistry => SetupHostExitCode.FailedAddingAppToRegistry,
            OperationExitCodeEnum.FailedStartingWindowsService => SetupHostExitCode.FailedStartingWindowsService,
            OperationExitCodeEnum.FailedToCreateVersionFolder => SetupHostExitCode.FailedToCreateVersionFolder,
            OperationExitCodeEnum.PreRequisitesRequireRestart => SetupHostExitCode.PreRequisitesRequireRestart,
            OperationExitCodeEnum.FailedToApplyRetentionPolicy => SetupHostExitCode.FailedToApplyRetentionPolicy,
            OperationExitCodeEnum.FailedToInstallFonts => SetupHostExitCode.FailedToInstallFonts,
            OperationExitCodeEnum.FailedUpdatingFirewallRules => SetupHostExitCode.FailedUpdatingFirewallRules,
            OperationExitCodeEnum.FailedPostInstallHooks => SetupHostExitCode.FailedPostInstallHooks,
            _ => throw new ArgumentOutOfRangeException(nameof(result), result, null)
        };

    /// <summary>
    /// This is the widest operation mapping: the same 16 install-side arms plus 14 removal arms
    /// (FailedToRemoveApp through FailedToRemoveVersionFolder), 30 in all. Each maps to the
    /// SetupAsAdminHostExitCode member of the same name. A new OperationExitCodeEnum member needs
    /// an arm here, and in any narrower mapping that can receive it, or that value throws.
    /// </summary>
    public static SetupAsAdminHostExitCode ConvertToSetupAsAdminHostExitCode(this OperationExitCodeEnum result)
        => result switch
        {
            OperationExitCodeEnum.Success => SetupAsAdminHostExitCode.Success,
            OperationExitCodeEnum.Canceled => SetupAsAdminHostExitCode.Canceled,
            OperationExitCodeEnum.FailedUnexpectedly => SetupAsAdminHostExitCode.FailedUnexpectedly,
            OperationExitCodeEnum.FailedToInstallRelatedApps => SetupAsAdminHostExitCode.FailedToInstallRelatedApps,
            OperationExitCodeEnum.FailedToDownloadFiles => SetupAsAdminHostExitCode.FailedToDownloadFiles,
            OperationExitCodeEnum.FailedToInstallPreRequisites => SetupAsAdminHostExitCode.FailedToInstallPreRequisites,
            OperationExitCodeEnum.FailedLinkingToVersion => SetupAsAdminHostExitCode.FailedLinkingToVersion,
            OperationExitCodeEnum.FailedCreatingShortcuts => SetupAsAdminHostExitCode.FailedCreatingShortcuts,
            OperationExitCodeEnum.FailedAddingAppToRegistry => SetupAsAdminHostExitCode.FailedAddingAppToRegistry,
            OperationExitCodeEnum.FailedStartingWindowsService => SetupAsAdminHostExitCode.FailedStartingWindowsService,
            OperationExitCodeEnum.FailedToCreateVersionFolder => SetupAsAdminHostExitCode.FailedToCreateVersionFolder,
            OperationExitCodeEnum.PreRequisitesRequireRestart => SetupAsAdminHostExitCode.PreRequisitesRequireRestart,
            OperationExitCodeEnum.FailedToApplyRetentionPolicy => SetupAsAdminHostExitCode.FailedToApplyRetentionPolicy,
            OperationExitCodeEnum.FailedToInstallFonts => SetupAsAdminHostExitCode.FailedToInstallFonts,
            OperationExitCodeEnum.FailedUpdatingFirewallRules => SetupAsAdminHostExitCode.FailedUpdatingFirewallRules,
            OperationExitCodeEnum.FailedPostInstallHooks => SetupAsAdminHostExitCode.FailedPostInstallHooks,
            OperationExitCodeEnum.FailedToRemoveApp => SetupAsAdminHostExitCode.FailedToRemoveApp,
            OperationExitCodeEnum.FailedToRemoveOrphanFiles => SetupAsAdminHostExitCode.FailedToRemoveOrphanFiles,
            OperationExitCodeEnum.FailedToRemovePreRequisites => SetupAsAdminHostExitCode.FailedToRemovePreRequisites,
            OperationExitCodeEnum.FailedUnlinkingVersion => SetupAsAdminHostExitCode.FailedUnlinkingVersion,
            OperationExitCodeEnum.FailedRemovingShortcuts => SetupAsAdminHostExitCode.FailedRemovingShortcuts,
            OperationExitCodeEnum.FailedRemovingAppFromRegistry => SetupAsAdminHostExitCode.FailedRemovingAppFromRegistry,
            OperationExitCodeEnum.FailedRemovingWindowsService => SetupAsAdminHostExitCode.FailedRemovingWindowsService,
            OperationExitCodeEnum.FailedToRemoveRelatedAppsLink => SetupAsAdminHostExitCode.FailedToRemoveRelatedAppsLink,
            OperationExitCodeEnum.FailedToRemovePreRequisitesLog => SetupAsAdminHostExitCode.FailedToRemovePreRequisitesLog,
            OperationExitCodeEnum.FailedToRemoveFonts => SetupAsAdminHostExitCode.FailedToRemoveFonts,
            OperationExitCodeEnum.FailedToRemoveStagedApp => SetupAsAdminHostExitCode.FailedToRemoveStagedApp,
            OperationExitCodeEnum.FailedRemovingFirewallRules => SetupAsAdminHostExitCode.FailedRemovingFirewallRules,
            OperationExitCodeEnum.FailedRemovingPostInstallHooks => SetupAsAdminHostExitCode.FailedRemovingPostInstallHooks,
            OperationExitCodeEnum.FailedToRemoveVersionFolder => SetupAsAdminHostExitCode.FailedToRemoveVersionFolder,
            _ => throw new ArgumentOutOfRangeException(nameof(result), result, null)
        };
    /// <summary>
    /// Turns a failed install validation into a setup exit code, and several results collapse into
    /// one code. VersionEmpty, FullyQualifiedInValidFormat and ChannelInvalid all become
    /// ArgsInvalid. OnGoingOperation, OnGoingUpdate and
    /// AnotherHigherVersionXmlServiceAlreadyInstalled all become OnGoingOperation, so the exit code
    /// alone cannot tell them apart. Ok has no arm and throws; SetupHostService calls this only in
    /// the branch where the result is not Ok.
    /// </summary>
    public static SetupHostExitCode ConvertTo(this ValidateInstallResult result) => result switch
    {
        ValidateInstallResult.AlreadyInstalled => SetupHostExitCode.AlreadyInstalled,
        ValidateInstallResult.VersionEmpty => SetupHostExitCode.ArgsInvalid,
        ValidateInstallResult.FullyQualifiedInValidFormat => SetupHostExitCode.ArgsInvalid,
        ValidateInstallResult.ChannelInvalid => SetupHostExitCode.ArgsInvalid,
        ValidateInstallResult.HigherVersionInstalled => SetupHostExitCode.HigherVersionAlreadyInstalled,
        ValidateInstallResult.ManifestNotFound => SetupHostExitCode.ManifestNotFound,
        ValidateInstallResult.CantInstallLowerVersion => SetupHostExitCode.VersionDowngradeRejected,
        ValidateInstallResult.OnGoingOperation => SetupHostExitCode.OnGoingOperation,
        ValidateInstallResult.OnGoingUpdate => SetupHostExitCode.OnGoingOperation,
        ValidateInstallResult.AnotherHigherVersionXmlServiceAlreadyInstalled => SetupHostExitCode.OnGoingOperation,
        ValidateInstallResult.RestartRequired => SetupHostExitCode.RestartRequired,
        _ => throw new ArgumentOutOfRangeException(nameof(result), result, null)
    };

    /// <summary>
    /// Uses the same arms and the same many-to-one grouping as ConvertTo above, but produces
    /// SetupAsAdminHostExitCode. Ok likewise has no arm and throws, so it has to be ruled out
    /// before calling.
    /// </summary>
    public static SetupAsAdminHostExitCode ConvertToSetupAsAdminHostExitCode(this ValidateInstallResult result) => result switch
    {
        ValidateInstallResult.AlreadyInstalled => SetupAsAdminHostExitCode.AlreadyInstalled,
        ValidateInstallResult.VersionEmpty => SetupAsAdminHostExitCode.ArgsInvalid,
        ValidateInstallResult.FullyQualifiedInValidFormat => SetupAsAdminHostExitCode.ArgsInvalid,
        ValidateInstallResult.ChannelInvalid => SetupAsAdminHostExitCode.ArgsInvalid,
        ValidateInstallResult.HigherVersionInstalled => SetupAsAdminHostExitCode.HigherVersionAlreadyInstalled,
        ValidateInstallResult.ManifestNotFound => SetupAsAdminHostExitCode.ManifestNotFound,
        ValidateInstallResult.CantInstallLowerVersion => SetupAsAdminHostExitCode.VersionDowngradeRejected,
        ValidateInstallResult.OnGoingOperation => SetupAsAdminHostExitCode.OnGoingOperation,
        ValidateInstallResult.OnGoingUpdate => SetupAsAdminHostExitCode.OnGoingOperation,
        ValidateInstallResult.AnotherHigherVersionXmlServiceAlreadyInstalled => SetupAsAdminHostExitCode.OnGoingOperation,
        ValidateInstallResult.RestartRequired => SetupAsAdminHostExitCode.RestartRequired,
        _ => throw new ArgumentOutOfRangeException(nameof(result), result, null)
    };

    /// <summary>
    /// Maps repair validation failures. VersionEmpty and FullyQualifiedInValidFormat both become
    /// ArgsInvalid, and AppNotFound becomes AppIsNotInstalled, a member with a different name. Only
    /// the seven listed results have arms; any other value throws.
    /// </summary>
    public static SetupAsAdminHostExitCode ConvertToSetupAsAdminHostExitCode(this ValidateRepairResult result) => result switch
    {
        ValidateRepairResult.VersionEmpty => SetupAsAdminHostExitCode.ArgsInvalid,
        ValidateRepairResult.FullyQualifiedInValidFormat => SetupAsAdminHostExitCode.ArgsInvalid,
        ValidateRepairResult.AppNotFound => SetupAsAdminHostExitCode.AppIsNotInstalled,
        ValidateRepairResult.VersionNotInstalled => SetupAsAdminHostExitCode.VersionIsNotInstalled,
        ValidateRepairResult.AppIsRunning => SetupAsAdminHostExitCode.AppIsRunning,
        ValidateRepairResult.OnGoingOperation => SetupAsAdminHostExitCode.OnGoingOperation,
        ValidateRepairResult.HealingIsRunning => SetupAsAdminHostExitCode.HealingIsRunning,
        _ => throw new ArgumentOutOfRangeException(nameof(result), result, null)
    };

    /// <summary>
    /// Maps uninstall validation failures. AppNotFound keeps its name, but AppNotInstalled becomes
    /// NoVersionInstalled, and only FullyQualifiedInValidFormat leads to ArgsInvalid. Six results
    /// have arms, and any other value throws.
    /// </summary>
    public static SetupAsAdminHostExitCode ConvertToSetupAsAdminHostExitCode(this ValidateUninstallResult result) => result switch
    {
        ValidateUninstallResult.FullyQualifiedInValidFormat => SetupAsAdminHostExitCode.ArgsInvalid,
        ValidateUninstallResult.AppNotFound => SetupAsAdminHostExitCode.AppNotFound,
        ValidateUninstallResult.AppNotInstalled => SetupAsAdminHostExitCode.NoVersionInstalled,
        ValidateUninstallResult.AppIsRunning => SetupAsAdminHostExitCode.AppIsRunning,
        ValidateUninstallResult.OnGoingOperation => SetupAsAdminHostExitCode.OnGoingOperation,
        ValidateUninstallResult.ExistsAppsThatDependOnIt => SetupAsAdminHostExitCode.ExistsAppsThatDependOnIt,
        _ => throw new ArgumentOutOfRangeException(nameof(result), result, null)
    };

    /// <summary>
    /// Unlike the other validation mappings, this one has a Success arm, so a passing validation
    /// converts to ExpungeHostExitCode.Success instead of throwing. ExistsAppsInstalled and
    /// OnGoingOperation keep their names, and any other value throws.
    /// </summary>
    public static ExpungeHostExitCode ConvertToExpungeHostExitCode(this ValidateInTouchUninstallResult result) => result switch
    {
        ValidateInTouchUninstallResult.Success => ExpungeHostExitCode.Success,
        ValidateInTouchUninstallResult.ExistsAppsInstalled => ExpungeHostExitCode.ExistsAppsInstalled,
        ValidateInTouchUninstallResult.OnGoingOperation => ExpungeHostExitCode.OnGoingOperation,
        _ => throw new ArgumentOutOfRangeException(nameof(result), result, null)
    };

    /// <summary>
    ///     Maps OperationExitCodeEnum to ExpungeHostExitCode.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static ExpungeHostExitCode ConvertToExpungeHostExitCode(this OperationExitCodeEnum result)
        => result switch
        {
            OperationExitCodeEnum.Success => ExpungeHostExitCode.Success,
            OperationExitCodeEnum.Canceled => ExpungeHostExitCode.Canceled,
            OperationExitCodeEnum.FailedUnexpectedly => ExpungeHostExitCode.FailedUnexpectedly,
            OperationExitCodeEnum.FailedToRemoveApp => ExpungeHostExitCode.FailedToRemoveApp,
            OperationExitCodeEnum.FailedToRemoveOrphanFiles => ExpungeHostExitCode.FailedToRemoveOrphanFiles,
            OperationExitCodeEnum.FailedToRemovePreRequisites => ExpungeHostExitCode.FailedToRemovePreRequisites,
            OperationExitCodeEnum.FailedUnlinkingVersion => ExpungeHostExitCode.FailedUnlinkingVersion,
            OperationExitCodeEnum.FailedRemovingShortcuts => ExpungeHostExitCode.FailedRemovingShortcuts,
            OperationExitCodeEnum.FailedRemovingAppFromRegistry => ExpungeHostExitCode.FailedRemovingAppFromRegistry,
            OperationExitCodeEnum.FailedRemovingWindowsService => ExpungeHostExitCode.FailedRemovingWindowsService,
            _ => throw new ArgumentOutOfRangeException(nameof(result), result, null)
        };
}
