/*
 * Reads the UpdateTimeout TimeSpan from ISettingsRepository through a query that carries no data.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Settings;
using System.Threading.Tasks;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class UpdateTimeoutQuery : IQuery<System.TimeSpan>
    {
    }

    public class UpdateTimeoutQueryHandler : IQueryHandler<UpdateTimeoutQuery, System.TimeSpan>
    {
        private readonly ISettingsRepository _settingsRepository;

        public UpdateTimeoutQueryHandler(ISettingsRepository settingsRepository) => _settingsRepository = settingsRepository;

        /// <summary>
        /// The timeout is read once, when Handle runs, and returned in a completed task.
        /// </summary>
        public Task<System.TimeSpan> Handle(UpdateTimeoutQuery b, System.Threading.CancellationToken cancellationToken) =>
            Task.FromResult(_settingsRepository.UpdateTimeout);
    }
}
