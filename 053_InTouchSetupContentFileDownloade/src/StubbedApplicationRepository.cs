/*
 * Replaces the application database repository for this tool. LinkFilesToVersion completes at once
 * without storing anything, and every other member throws NotImplementedException. Any code path
 * that reaches another member, such as reading install status or relating apps, fails at that
 * call. A workflow run through this container therefore succeeds only while it calls nothing else
 * on this repository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.DTO;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Applications;

namespace InTouch.SetupContentFileDownloader
{
    public class StubbedApplicationRepository : IApplicationRepository
    {
        /// <summary>
        /// This status query, like GetInstalledVersions and CanInstallVersion, throws, so nothing
        /// here can answer whether a version is installed.
        /// </summary>
        public InstallationStatus GetVersionInstallStatus(string app, string version)
        {
            throw new NotImplementedException();
        }

        public Dictionary<string, IEnumerable<string>> GetInstalledVersions()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// These Task-returning methods are not async, so the exception is thrown at the call
        /// itself, before any task exists. Callers see it immediately rather than when awaiting.
        /// </summary>
        public Task RelateApps(string app, string version, IReadOnlyCollection<(string App, string version)> relatedApps)
        {
            throw new NotImplementedException();
        }

        public Task RemoveAppRelations(string app, string version)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Accepts the file, plugin, prerequisite and font lists and discards them. The completed
        /// task lets awaiting callers continue without a database.
        /// </summary>
        public Task LinkFilesToVersion(string app,
            string version,
            IReadOnlyCollection<ManifestFile> files,
            IReadOnlyCollection<ManifestFile> plugins,
            IReadOnlyCollection<ManifestFile> preRequisites,
            IReadOnlyCollection<Font> fonts)
        {
            return Task.CompletedTask;
        }

        public Task UpdateInstalledVersionStatus(Manifest manifest, InstallationStatus newStatus)
        {
            throw new NotImplementedException();
        }

        public (UninstallStatus status, IList<string> relatedApps) CanUninstallApp(string app)
        {
            throw new NotImplementedException();
        }

        public ICollection<Manifest> GetManifestWithOutFilesAndChannelForInstalledVersions(string app, string versionFilter)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<string>> UnlinkLegacyFilesToVersion(string app, string version)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<(Guid Context, string Hash)>> UnlinkFilesToVersion(string app, string version)
        {
            throw new NotImplementedException();
        }

        public Task LogPreRequisitesExecution(string app, string version,
            IEnumerable<(string FileName, PreRequisiteResult ExitCode)> results)
        {
            throw new NotImplementedException();
        }

        public Task RemovePreRequisitesExecutionLog(string app, string version)
        {
            throw new NotImplementedException();
        }

        public Task RemoveApp(string app, string version)
        {
            throw new NotImplementedException();
        }

        public ICollection<string> GetExecutablePathsForWindowsServices(string app)
        {
            throw new NotImplementedException();
        }

        public ICollection<string> GetPreRequisitesWaitingForReboot(IEnumerable<string> preRequitesFilesHash)
        {
            throw new NotImplementedException();
        }

        public InstallVersionStatus CanInstallVersion(string app, string version)
        {
            throw new NotImplementedException();
        }

        public IReadOnlyCollection<Manifest> GetVersionsToPrune(string app)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Also throws, so no lookup of unfinished installations can run against this stub.
        /// </summary>
        public List<(AppInfo, Guid, OperationContext)> AppsWithUnfinishedInstallations()
        {
            throw new NotImplementedException();
        }
    }
}
