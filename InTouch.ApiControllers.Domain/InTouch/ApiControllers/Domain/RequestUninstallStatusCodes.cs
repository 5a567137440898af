/*
 * Codes a service reply carries when an app uninstall is requested, from success through specific
 * failures to errors.
 */
namespace InTouch.ApiControllers.Domain;

/// <summary>
/// Answer of the service to a request to uninstall an app.
/// </summary>
public enum RequestUninstallStatusCodes
{
    /// <summary>
    /// Success is the first member, so its value is 0 and a default or unset value of this type
    /// reads as Success.
    /// </summary>
    Success,
    ApplicationNameWasNotProvidedInQuery,
    ApplicationUninstallAccepted,
    Failed,
    FailedExistsDependents,
    FailedIsRunning,
    FailedRegisteringMultipleOperations,
    FailedRegisteringTemporaryCredentials,
    InternalErrorConflictingChannel,
    InternalErrorConflictingFullVersion,
    RelatedApplicationIsInstalledWithAnotherVersion,
    UninstallingAppNotRegisteredInSystemOrApiCalled,
    UninstallingApplicationVersionIsDifferent,
    UninstallingApplicationWithRelatedOnly,
    VersionMaskWasProvidedIncorrect,
    Error
}
