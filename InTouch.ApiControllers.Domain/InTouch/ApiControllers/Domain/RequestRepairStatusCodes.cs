/*
 * Outcomes a service reports for a repair request, numbered in declaration order so that inserting
 * a member shifts the numbers of those after it.
 */
namespace InTouch.ApiControllers.Domain;

/// <summary>
/// Answer of the service to a request to repair an app.
/// </summary>
public enum RequestRepairStatusCodes
{
    /// <summary>
    /// First member, so it is 0 and the default value, an unset code distinct from Success.
    /// </summary>
    None,
    Success,
    AppStillRunning,
    ApplicationNameWasNotProvidedInQuery,
    ApplicationsManagerIsAlreadyRunningInSystem,
    ApplicationsRepairAccepted,
    ChannelWasProvidedIncorrect,
    DataInconsistencies,
    HealingInProgress,
    InstalledVersionWasNotFound,
    InstallingApplicationsListEmpty,
    MissingMandatoryInputs,
    RelatedApplicationsAlreadyInstalled,
    RepairIntentCreationFailed,
    RepairIntentOperationAlreadyOngoing,
    RepairingAppNotRegisteredInSystemOrApiCalled,
    VersionFolderIsMissing,
    VersionMaskWasProvidedIncorrect,
    Error
}
