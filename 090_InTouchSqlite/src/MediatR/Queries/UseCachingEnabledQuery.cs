/*
 * Reads the UseCachingEnabled flag from ISettingsRepository through a query that carries no data.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Settings;
using System.Threading.Tasks;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class UseCachingEnabledQuery : IQuery<bool>
    {
    }

    public class UseCachingEnabledQueryHandler : IQueryHandler<UseCachingEnabledQuery, bool>
    {
        private readonly ISettingsRepository _settingsRepository;

        public UseCachingEnabledQueryHandler(ISettingsRepository settingsRepository) => _settingsRepository = settingsRepository;

        /// <summary>
        /// The value is captured when Handle runs and wrapped in a completed task.
        /// </summary>
        public Task<bool> Handle(UseCachingEnabledQuery b, System.Threading.CancellationToken cancellationToken) =>
            Task.FromResult(_settingsRepository.UseCachingEnabled);
    }
}
