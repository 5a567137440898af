/*
 * Asks whether the staged version of one app is at least the given version. The handler forwards
 * the app and version to IStageRepository.IsStagedVersionHigherOrEqual.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class IsValidVersionStagedQuery : IQuery<bool>
    {
        public string App { get; }
        public string Version { get; }

        public IsValidVersionStagedQuery(string app, string version)
        {
            App = app;
            Version = version;
        }
    }

    public class IsValidVersionStagedQueryHandler : IQueryHandler<IsValidVersionStagedQuery, bool>
    {
        private readonly IStageRepository _applicationRepository;

        public IsValidVersionStagedQueryHandler(IStageRepository applicationRepository) =>
            _applicationRepository = applicationRepository;

        /// <summary>
        /// This is the same repository check that AssessAppsAreStagedQuery applies to each pair in
        /// its list, here for a single pair. It runs synchronously, and the token is ignored.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Handle(IsValidVersionStagedQuery payload, System.Threading.CancellationToken cancellationToken)
            => await System.Threading.Tasks.Task.FromResult(_applicationRepository.IsStagedVersionHigherOrEqual(payload.App, payload.Version));
    }
}
