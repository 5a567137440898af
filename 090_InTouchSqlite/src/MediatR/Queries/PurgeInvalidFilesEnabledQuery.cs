/*
 * Reads the PurgeInvalidFilesEnabled flag from ISettingsRepository through a query that carries no
 * data.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Settings;
using System.Threading.Tasks;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class PurgeInvalidFilesEnabledQuery : IQuery<bool>
    {
    }

    public class PurgeInvalidFilesEnabledQueryHandler : IQueryHandler<PurgeInvalidFilesEnabledQuery, bool>
    {
        private readonly ISettingsRepository _settingsRepository;

        public PurgeInvalidFilesEnabledQueryHandler(ISettingsRepository settingsRepository) =>
            _settingsRepository = settingsRepository;

        /// <summary>
        /// The value is read at the moment Handle runs and is wrapped in an already completed task.
        /// </summary>
        public Task<bool> Handle(PurgeInvalidFilesEnabledQuery request, System.Threading.CancellationToken cancellationToken)
            => Task.FromResult(_settingsRepository.PurgeInvalidFilesEnabled);
    }
}
