/*
 * Looks up the channel of an app's successfully completed staging. The handler passes the app name
 * to IStageRepository.GetStagedApplications. From the entries it gets back, it keeps the first one
 * whose App matches case-insensitively and whose Status is CompletedSuccessfully, and returns that
 * entry's Channel. It returns an empty string when no entry matches or when the matching entry's
 * Channel is null.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;
using System.Linq;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class AppStagedChannelQuery : IQuery<string>
    {
        public string App { get; set; }

        /// <summary>
        /// The default empty string is passed unchanged to GetStagedApplications, and it is also
        /// the name the entries must match.
        /// </summary>
        public AppStagedChannelQuery(string app = "") =>
            App = app;
    }

    public class AppStagedChannelQueryHandler : IQueryHandler<AppStagedChannelQuery, string>
    {
        private readonly IStageRepository _stageRepository;

        public System.Threading.Tasks.Task<string> Handle(AppStagedChannelQuery request, System.Threading.CancellationToken cancellationToken)
            => System.Threading.Tasks.Task.FromResult(
                _stageRepository.GetStagedApplications(request.App)
                    .FirstOrDefault(stagingResume => string.Equals(stagingResume.App, request.App, System.StringComparison.InvariantCultureIgnoreCase)
                                                     && stagingResume.Status == Domain.StageStatus.CompletedSuccessfully)?.Channel ?? string.Empty
                );

        public AppStagedChannelQueryHandler(IStageRepository catalogRepository) =>
            _stageRepository = catalogRepository;
    }
}
