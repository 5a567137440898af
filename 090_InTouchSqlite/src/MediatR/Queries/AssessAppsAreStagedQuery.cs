/*
 * Decides whether every app in a list of (app, version) pairs has a staged version at least as
 * high as the one required. The handler folds the list with a logical AND. It asks
 * IStageRepository.IsStagedVersionHigherOrEqual about each pair in turn and returns a single bool.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;
using System.Collections.Generic;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class AssessAppsAreStagedQuery : IQuery<bool>
    {
        public IEnumerable<(string app, string version)> RelatedApps { get; }

        public AssessAppsAreStagedQuery(IEnumerable<(string app, string version)> relatedApps) => RelatedApps = relatedApps;
    }

    public class AssessAppsAreStagedQueryHandler : IQueryHandler<AssessAppsAreStagedQuery, bool>
    {
        private readonly IStageRepository _applicationRepository;

        public AssessAppsAreStagedQueryHandler(IStageRepository applicationRepository) =>
            _applicationRepository = applicationRepository;

        /// <summary>
        /// The seed is true, so an empty list yields true. Because &amp;&amp; short-circuits, the
        /// repository is no longer called once a pair fails. For example, with
        /// [(a,"1.0"),(b,"2.0")], if a fails then b is never checked and the result is false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Handle(AssessAppsAreStagedQuery payload, System.Threading.CancellationToken cancellationToken)
            => await System.Threading.Tasks.Task.FromResult(
                System.Linq.Enumerable.Aggregate(
                    payload.RelatedApps,
                    true,
                    (current, relatedApp) => current && _applicationRepository.IsStagedVersionHigherOrEqual(relatedApp.app, relatedApp.version)
                ));
    }
}
