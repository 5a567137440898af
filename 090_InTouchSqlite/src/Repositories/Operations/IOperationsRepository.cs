/*
 * Logs operations per app, version, channel and type, and adds, updates or clears an app's failure
 * with its code and parameters.
 */
using InTouch.Domain;

namespace InTouch.Sqlite.Repositories.Operations;

public interface IOperationsRepository
{
    Task Log(string guid, string app, string version, string channel, string cache, OperationType type);
    Task ClearFailure(string app);

    Task AddOrUpdateFailure(string app, string channel, string version, OperationType type, string code,
        IReadOnlyCollection<string> parameters);

}
