/*
 * Declares the application store's operations over installed versions: checking whether a version
 * can be installed or an app uninstalled, linking and unlinking manifest files, plugins,
 * prerequisites and fonts, recording app relations and prerequisite results, and listing versions
 * to prune. Status checks and listings are synchronous; changes return a Task.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.Sqlite.MediatR.Queries;

namespace InTouch.Sqlite.Repositories.Applications;

public interface IApplicationRepository
{
    InstallationStatus GetVersionInstallStatus(string app, string version);
    Dictionary<string, IEnumerable<string>> GetInstalledVersions();

    Task RelateApps(string app, string version,
         IReadOnlyCollection<(string related, string minVersion)> relatedApps);

    Task RemoveAppRelations(string app, string version);
    Task LinkFilesToVersion(string app, string version, 
            IReadOnlyCollection<ManifestFile> files, 
            IReadOnlyCollection<ManifestFile> plugins, 
            IReadOnlyCollection<ManifestFile> preRequisites,
            IReadOnlyCollection<Font> fonts);

    Task UpdateInstalledVersionStatus(Manifest manifest, InstallationStatus newStatus);
    /// <summary>
    /// Result values include the aliases LowerVersion and HigherAlreadyInstalled, which equal
    /// DowngradeRejected and HigherVersionInstalled.
    /// </summary>
    InstallVersionStatus CanInstallVersion(string app, string version);
    (UninstallStatus status, IList<string> appsThatDepends) CanUninstallApp(string app);
    /// <summary>
    /// Both filters default to null.
    /// </summary>
    ICollection<Manifest> GetManifestWithOutFilesAndChannelForInstalledVersions(string app = null, string versionFilter = null);
    Task<IEnumerable<string>> UnlinkLegacyFilesToVersion(string app, string version);
    /// <summary>
    /// Returns context and hash pairs, the shape IFilesRepository.UnregisterOrphanFiles accepts;
    /// the legacy form returns hashes only.
    /// </summary>
    Task<IEnumerable<(Guid FileContextId, string FileHash)>> UnlinkFilesToVersion(string app, string version);
    Task LogPreRequisitesExecution(string app, string version, IEnumerable<(string FileHash, PreRequisiteResult Result)> results);
    Task RemovePreRequisitesExecutionLog(string app, string version);
    Task RemoveApp(string app, string version);
    ICollection<string> GetExecutablePathsForWindowsServices(string app);
    ICollection<string> GetPreRequisitesWaitingForReboot(IEnumerable<string> preRequitesFilesHash);
    IReadOnlyCollection<Manifest> GetVersionsToPrune(string app);
}
