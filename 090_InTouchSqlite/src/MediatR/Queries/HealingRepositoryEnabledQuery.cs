/*
 * Reads the HealRepositoryEnabled flag from ISettingsRepository through a query that carries no
 * data.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Settings;
using System.Threading.Tasks;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class HealingRepositoryEnabledQuery : IQuery<bool>
    {
    }

    public class HealingRepositoryEnabledQueryHandler : IQueryHandler<HealingRepositoryEnabledQuery, bool>
    {
        private readonly ISettingsRepository _settingsRepository;

        public HealingRepositoryEnabledQueryHandler(ISettingsRepository settingsRepository) =>
            _settingsRepository = settingsRepository;

        /// <summary>
        /// The flag is read once, when Handle runs. A later settings change does not alter the
        /// returned task's value.
        /// </summary>
        public Task<bool> Handle(HealingRepositoryEnabledQuery request, System.Threading.CancellationToken cancellationToken)
            => Task.FromResult(_settingsRepository.HealRepositoryEnabled);
    }
}
