/*
 * Asks IStageRepository whether the related-app requirements of an app version are fulfilled. The
 * query carries the app name and version.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class RelatedAppsRequirementsFulfilledQuery : IQuery<bool>
    {
        public string App { get; }
        public string Version { get; }

        public RelatedAppsRequirementsFulfilledQuery(string app, string version)
        {
            App = app;
            Version = version;
        }
    }

    public class RelatedAppsRequirementsFulfilledQueryHandler : IQueryHandler<RelatedAppsRequirementsFulfilledQuery, bool>
    {
        private readonly IStageRepository _stageRepository;

        public RelatedAppsRequirementsFulfilledQueryHandler(IStageRepository stageRepository) =>
            _stageRepository = stageRepository;

        /// <summary>
        /// The handler returns the repository's bool unchanged. The call is synchronous and
        /// completes before the task is returned, and cancellation is never checked.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Handle(RelatedAppsRequirementsFulfilledQuery payload, System.Threading.CancellationToken cancellationToken)
            => await System.Threading.Tasks.Task.FromResult(_stageRepository.RelatedAppsRequirementsFulfilled(payload.App, payload.Version));
    }
}
