/*
 * Reads the UpdatesEnabled flag from ISettingsRepository through a query that carries no data.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Settings;
using System.Threading.Tasks;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class UpdatesEnabledQuery : IQuery<bool>
    {
    }

    public class UpdatesEnabledQueryHandler : IQueryHandler<UpdatesEnabledQuery, bool>
    {
        private readonly ISettingsRepository _settingsRepository;

        public UpdatesEnabledQueryHandler(ISettingsRepository settingsRepository) => _settingsRepository = settingsRepository;

        /// <summary>
        /// The flag is read synchronously, and later settings changes do not affect this result.
        /// </summary>
        public Task<bool> Handle(UpdatesEnabledQuery b, System.Threading.CancellationToken cancellationToken) =>
            Task.FromResult(_settingsRepository.UpdatesEnabled);
    }
}
