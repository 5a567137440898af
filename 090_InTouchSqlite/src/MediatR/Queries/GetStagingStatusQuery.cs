/*
 * Exposes IStageRepository.GetStagingStatus as a query keyed by app, version and channel. The
 * handler forwards all three values and returns the repository's StageStatus unchanged.
 */
using InTouch.Domain;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class GetStagingStatusQuery : IQuery<StageStatus>
    {
        public string App { get; }
        public string Version { get; }
        public string Channel { get; }

        public GetStagingStatusQuery(string app, string version, string channel)
        {
            App = app;
            Version = version;
            Channel = channel;
        }
    }

    public class GetStagingStatusQueryHandler : IQueryHandler<GetStagingStatusQuery, StageStatus>
    {
        private readonly IStageRepository _applicationRepository;

        public GetStagingStatusQueryHandler(IStageRepository applicationRepository) =>
            _applicationRepository = applicationRepository;

        /// <summary>
        /// The repository is read synchronously, and the result is wrapped in a completed task.
        /// Cancellation is not observed.
        /// </summary>
        public async System.Threading.Tasks.Task<StageStatus> Handle(GetStagingStatusQuery payload, System.Threading.CancellationToken cancellationToken)
            => await System.Threading.Tasks.Task.FromResult(_applicationRepository.GetStagingStatus(payload.App, payload.Version, payload.Channel));
    }
}
