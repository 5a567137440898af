/*
 * Contract for registering repair, install, update and uninstall intents for an application, and
 * for cancelling an operation given an operation id. Each register method returns a status code,
 * an operation id and a collection of queued application names.
 */
using InTouch.ApiControllers.Domain;

namespace InTouch.Client.Clients.Installation;

public interface IInstallationClient
{
    /// <summary>
    /// The cache argument defaults to an empty string, and repairRelatedApps defaults to false.
    /// </summary>
    Task<(RequestRepairStatusCodes status, string operationId, IReadOnlyCollection<string> queuedApps)> RegisterRepairIntentFor(string appName, string channel, string version, string cache = "", bool repairRelatedApps = false);

    /// <summary>
    /// checkLatest defaults to true, and cache defaults to an empty string, as it does for update.
    /// </summary>
    Task<(RequestInstallStatusCodes status, string operationId, IReadOnlyCollection<string> queuedApps)> RegisterInstallIntentFor(string appName, string channel, string version, string cache = "", bool checkLatest = true);

    Task<(RequestUpdateStatusCodes status, string operationId, IReadOnlyCollection<string> queuedApps)> RegisterUpdateIntentFor(string appName, string channel, string version, string cache = "");

    Task<(RequestUninstallStatusCodes status, string operationId, IReadOnlyCollection<string> queuedApps)> RegisterUninstallIntentFor(string appName);

    Task<RequestCancelOperationStatusCode> CancelOperation(string operationId);
}
