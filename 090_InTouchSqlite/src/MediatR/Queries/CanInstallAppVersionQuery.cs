/*
 * Exposes IApplicationRepository.CanInstallVersion as a query. The query carries an app name and a
 * version, and the handler passes both to the repository. It returns the repository's
 * InstallVersionStatus unchanged.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class CanInstallAppVersionQuery : IQuery<InstallVersionStatus>
    {
        public string App { get; }
        public string Version { get; }

        public CanInstallAppVersionQuery(string app, string version)
        {
            App = app;
            Version = version;
        }
    }

    public class CanInstallAppVersionQueryHandler : IQueryHandler<CanInstallAppVersionQuery, InstallVersionStatus>
    {
        private readonly IApplicationRepository _applicationRepository;

        public CanInstallAppVersionQueryHandler(IApplicationRepository applicationRepository) =>
            _applicationRepository = applicationRepository;

        /// <summary>
        /// The repository call runs synchronously inside Handle, and Task.FromResult only wraps the
        /// finished value, so the cancellation token is never consulted.
        /// </summary>
        public async System.Threading.Tasks.Task<InstallVersionStatus> Handle(CanInstallAppVersionQuery payload, System.Threading.CancellationToken cancellationToken)
            => await System.Threading.Tasks.Task.FromResult(_applicationRepository.CanInstallVersion(payload.App, payload.Version));
    }
}
