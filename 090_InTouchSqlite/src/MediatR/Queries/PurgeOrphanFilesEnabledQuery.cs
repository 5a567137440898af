/*
 * Reads the PurgeOrphanFilesEnabled flag from ISettingsRepository through a query that carries no
 * data.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Settings;
using System.Threading.Tasks;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class PurgeOrphanFilesEnabledQuery : IQuery<bool>
    {
    }

    public class PurgeOrphanFilesEnabledQueryHandler : IQueryHandler<PurgeOrphanFilesEnabledQuery, bool>
    {
        private readonly ISettingsRepository _settingsRepository;

        public PurgeOrphanFilesEnabledQueryHandler(ISettingsRepository settingsRepository) =>
            _settingsRepository = settingsRepository;

        /// <summary>
        /// The flag is captured when Handle runs, so later changes are not reflected.
        /// </summary>
        public Task<bool> Handle(PurgeOrphanFilesEnabledQuery request, System.Threading.CancellationToken cancellationToken)
            => Task.FromResult(_settingsRepository.PurgeOrphanFilesEnabled);
    }
}
