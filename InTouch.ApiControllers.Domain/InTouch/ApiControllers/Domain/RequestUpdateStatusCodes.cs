/*
 * Outcomes a service reports for an update request, numbered in declaration order with Success as
 * 0 and the default. No member carries a Description attribute, so ToDescriptionString returns the
 * member name.
 */
namespace InTouch.ApiControllers.Domain;

/// <summary>
/// Answer of the service to a request to update an app.
/// </summary>
public enum RequestUpdateStatusCodes
{
    Success,
    AidedSuccess,
    ApplicationNameWasNotProvidedInQuery,
    ApplicationsManagerIsAlreadyRunningInSystem,
    ApplicationsUpdateAccepted,
    DownloadFailed,
    FailedDowngradeRejected,
    FailedGeneric,
    FailedIsRunning,
    FailedRegisteringMultipleOperations,
    FailedRegisteringTemporaryCredentials,
    InternalErrorConflictingChannel,
    InternalErrorConflictingFullVersion,
    RebootRequired,
    RelatedApplicationIsInstalledWithAnotherVersion,
    RelatedApplicationsUpdateConfirmationRequired,
    SkippedSuccess,
    TargetApplicationIsUpdToDate,
    TargetApplicationVersionIsDifferent,
    TargetApplicationsListEmpty,
    UpdateIsNotAllowed,
    UpdatingAppNotRegisteredInSystemOrApiCalled,
    VersionMaskWasProvidedIncorrect,
    /// <summary>
    /// Last member, so any code added before it changes its number.
    /// </summary>
    Error
}
