/*
 * Looks up the version of an app's successfully completed staging. The handler passes the app name
 * to IStageRepository.GetStagedApplications and takes the first returned entry whose App matches
 * case-insensitively and whose Status is CompletedSuccessfully. It returns that entry's Version.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Staging;
using System.Linq;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class AppStagedVersionQuery : IQuery<string>
    {
        public string App { get; set; }

        public AppStagedVersionQuery(string app = "") =>
            App = app;
    }

    public class AppStagedVersionQueryHandler : IQueryHandler<AppStagedVersionQuery, string>
    {
        private readonly IStageRepository _stageRepository;

        /// <summary>
        /// When several entries match, the first in repository order wins. No match, or a match
        /// with a null Version, yields an empty string instead of null.
        /// </summary>
        public System.Threading.Tasks.Task<string> Handle(AppStagedVersionQuery request, System.Threading.CancellationToken cancellationToken)
            => System.Threading.Tasks.Task.FromResult(_stageRepository.GetStagedApplications(request.App)
                .FirstOrDefault(stagingResume => string.Equals(stagingResume.App, request.App, System.StringComparison.InvariantCultureIgnoreCase)
                                                 && stagingResume.Status == Domain.StageStatus.CompletedSuccessfully)?.Version ?? string.Empty);

        public AppStagedVersionQueryHandler(IStageRepository catalogRepository) => _stageRepository = catalogRepository;
    }
}
