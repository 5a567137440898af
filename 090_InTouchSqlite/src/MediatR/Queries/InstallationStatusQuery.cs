/*
 * Exposes IApplicationRepository.GetVersionInstallStatus as a query. The query carries an app name
 * and a version, and the handler forwards them. It returns the repository's InstallationStatus
 * unchanged.
 */
using InTouch.Domain;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class InstallationStatusQuery : IQuery<InstallationStatus>
    {
        public string App { get; }
        public string Version { get; }

        public InstallationStatusQuery(string app, string version)
        {
            App = app;
            Version = version;
        }
    }

    public class InstallationStatusQueryHandler : IQueryHandler<InstallationStatusQuery, InstallationStatus>
    {
        private readonly IApplicationRepository _applicationRepository;

        public InstallationStatusQueryHandler(IApplicationRepository applicationRepository) =>
            _applicationRepository = applicationRepository;

        /// <summary>
        /// The work is synchronous and completes before the task is returned. The cancellation
        /// token is not used.
        /// </summary>
        public async System.Threading.Tasks.Task<InstallationStatus> Handle(InstallationStatusQuery request, System.Threading.CancellationToken cancellationToken)
            => await System.Threading.Tasks.Task.FromResult(_applicationRepository.GetVersionInstallStatus(request.App, request.Version));
    }
}
