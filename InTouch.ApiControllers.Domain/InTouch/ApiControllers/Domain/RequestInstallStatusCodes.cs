/*
 * Outcomes a service reports for an install request. Success is the first member, so it is 0 and
 * also the default value of the type; members are numbered in declaration order, so inserting one
 * shifts the numbers of every member after it.
 */
namespace InTouch.ApiControllers.Domain;

/// <summary>
/// Answer of the service to a request to install an app.
/// </summary>
public enum RequestInstallStatusCodes
{
    Success,
    AppAlreadyInstalled,
    AppManifestNotFound,
    ApplicationNameWasNotProvidedInQuery,
    ApplicationsInstallAccepted,
    ApplicationsManagerIsAlreadyRunningInSystem,
    ChannelCombinationNotFound,
    ChannelContentTampered,
    ChannelPathTampered,
    InstallOrExecuteFailed,
    InstallationIsNotAllowed,
    InstallingApplicationIsUpdToDate,
    InstallingApplicationVersionIsDifferent,
    InstallingApplicationsListEmpty,
    OngoingOperation,
    RelatedApplicationIsInstalledWithAnotherVersion,
    RelatedApplicationsInstallConfirmationRequired,
    RestartRequired,
    UninstallingAppNotRegisteredInSystemOrApiCalled,
    VersionDowngradeRejected,
    VersionMaskWasProvidedIncorrect,
    Error
}
