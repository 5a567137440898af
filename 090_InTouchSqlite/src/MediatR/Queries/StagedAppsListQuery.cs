/*
 * Lists staging entries by passing the query's App to IStageRepository.GetStagedApplications.
 * Unlike AppStagedChannelQuery, it applies no name or status filter of its own.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class StagedAppsListQuery : IQuery<IEnumerable<StagingResume>>
    {
        public string App { get; set; }

        /// <summary>
        /// The default empty string is forwarded as is to the repository.
        /// </summary>
        public StagedAppsListQuery(string app = "") => App = app;
    }

    public class StagedAppsListQueryHandler : IQueryHandler<StagedAppsListQuery, IEnumerable<StagingResume>>
    {
        private readonly IStageRepository _stageRepository;

        public StagedAppsListQueryHandler(IStageRepository stageRepository) => _stageRepository = stageRepository;

        /// <summary>
        /// AsEnumerable changes only the static type, so the repository's collection is returned as
        /// it is.
        /// </summary>
        public Task<IEnumerable<StagingResume>> Handle(StagedAppsListQuery query, System.Threading.CancellationToken cancellationToken) =>
            Task.FromResult(_stageRepository.GetStagedApplications(query.App).AsEnumerable());
    }
}
