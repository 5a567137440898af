/*
 * Writes operation log entries and keeps one failure record per application name, replacing any
 * earlier one. Each public method opens a context from UnitOfWork, disposes it when the method
 * ends, and commits through SaveAsync. Clear operations skip the version and channel checks: they
 * may come without them, and a clear failure attaches to the application's latest installed
 * version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using InTouch.Domain;
using InTouch.Sqlite.Context;
using InTouch.Sqlite.Services;

namespace InTouch.Sqlite.Repositories.Operations;

internal class OperationsRepository : BaseContextRepository, IOperationsRepository
{
    private readonly ISerializer _serializer;

    public OperationsRepository(IContextFactory contextFactory, ISerializer serializer) : base(contextFactory)
    {
        _serializer = serializer;
    }

    public async Task Log(string guid, string app, string version, string channel, string cache, OperationType type)
    {
        if (app == null)
        {
            throw new ArgumentNullException(nameof(app));
        }

        // Version and channel are required for every type except clear. Empty or whitespace-only
        // values are treated like null and also raise ArgumentNullException.
        if (type != OperationType.clear && string.IsNullOrWhiteSpace(version))
        {
            throw new ArgumentNullException(nameof(version));
        }

        if (type != OperationType.clear && string.IsNullOrWhiteSpace(channel))
        {
            throw new ArgumentNullException(nameof(channel));
        }

        // The context is disposed when the method returns, so the entry must be saved before then.
        await using var context = UnitOfWork;
        context.OperationsLogs.Add(new OperationsLog
        {
            Guid = guid,
            App = app,
            Version = version,
            Channel = channel,
            Type = type,
            Date = DateTimeOffset.UtcNow,
            Cache = cache
        });

        await SaveAsync(context);
    }

    public async Task ClearFailure(string app)
    {
        await using var context = UnitOfWork;
        // SingleOrDefault throws if more than one failure matches the application name. When none
        // matches, the method returns without saving anything.
        var record = context.OperationsFailure.SingleOrDefault(f => f.InstalledVersion.Application.Name == app);
        if (record is null)
        {
            return;
        }

        context.OperationsFailure.Remove(record);
        await SaveAsync(context);
    }

    public async Task AddOrUpdateFailure(string app, string channel, string version, OperationType type, string code, IReadOnlyCollection<string> parameters)
    {
        if (type != OperationType.clear && string.IsNullOrWhiteSpace(version))
        {
            throw new ArgumentNullException(nameof(version));
        }

        if (type != OperationType.clear && string.IsNullOrWhiteSpace(channel))
        {
            throw new ArgumentNullException(nameof(channel));
        }

        await using var context = UnitOfWork;

        // The old record is removed and the new one is added in the same context, so a single save
        // swaps them. If the later lookup or serialization throws, nothing is saved and the old
        // failure stays.
        var record = context.OperationsFailure.SingleOrDefault(f => f.InstalledVersion.Application.Name == app);
        if (record != null)
        {
            context.OperationsFailure.Remove(record);
        }

        // For a non-clear type, Single needs exactly one installed version with this application
        // name and version, or it throws. For clear, the installed version with the latest Date is
        // chosen, and First throws if the application has none.
        var dbInstalledVersion = type != OperationType.clear
            ? context.InstalledVersions.Where(iv => iv.Application.Name == app && iv.Version == version).Single()
            : context.InstalledVersions.Where(iv => iv.Application.Name == app).OrderByDescending(iv => iv.Date).First();

        // The parameter collection is stored in serialized form on the record, not as a related
        // collection.
        var serializedParams = await _serializer.SerializeAsync(parameters);
        record = new OperationsFailure { InstalledVersion = dbInstalledVersion, Channel = channel, Date = DateTimeOffset.UtcNow, Type = type, Code = code, Parameters = serializedParams };
        context.OperationsFailure.Add(record);

        await SaveAsync(context);
    }
}
