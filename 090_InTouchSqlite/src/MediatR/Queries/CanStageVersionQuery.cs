/*
 * Exposes IStageRepository.CanStageVersion as a query. The query holds an app name and a version,
 * and the handler forwards both and returns the repository's bool.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class CanStageVersionQuery : IQuery<bool>
    {
        public string App { get; }
        public string Version { get; }

        public CanStageVersionQuery(string app, string version)
        {
            App = app;
            Version = version;
        }
    }

    public class CanStageVersionQueryHandler : IQueryHandler<CanStageVersionQuery, bool>
    {
        private readonly IStageRepository _stageRepository;

        public CanStageVersionQueryHandler(IStageRepository stageRepository) =>
            _stageRepository = stageRepository;

        /// <summary>
        /// The check runs synchronously before the task is created. The cancellation token is
        /// ignored.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Handle(CanStageVersionQuery payload, System.Threading.CancellationToken cancellationToken)
            => await System.Threading.Tasks.Task.FromResult(_stageRepository.CanStageVersion(payload.App, payload.Version));
    }
}
