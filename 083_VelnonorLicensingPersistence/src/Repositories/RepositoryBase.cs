/*
 * Shared base for the repositories. It gives each instance one long-lived context, created and
 * migrated in the constructor. ExecuteOperation serializes work with a lock and retries a
 * SqliteException once after rechecking the database file. If it still fails, it logs the error,
 * replaces the context and returns false instead of throwing.
 */
using Velnonor.Licensing.Logging;

using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

using Polly;
using Polly.Retry;

using Serilog;
using Log = Velnonor.Licensing.Logging.Log;

using Context = Polly.Context;

namespace Velnonor.Licensing.Persistence.Repositories;

internal class RepositoryBase
{
    private readonly IDbContextFactory<LicensingContext> _contextFactory;
    private readonly RetryPolicy _policy;
    private readonly object _dbAccess = new object();
    private LicensingContext _dbContext;
    private bool _previousDbAccessResult;

    internal RepositoryBase(IDbContextFactory<LicensingContext> contextFactory)
    {
        _contextFactory = contextFactory;
        _previousDbAccessResult = true;
        // Polly's parameterless Retry retries once. Before that retry, CheckAppContextPath
        // recreates a missing file and clears the read-only bit.
        _policy = Policy.Handle<SqliteException>()
            .Retry((exception, retryCount, context) =>
            {
                LicensingContextExtensions.CheckAppContextPath();
            });

        // The context is created before Migrate, so every repository construction applies pending
        // migrations.
        _dbContext = _contextFactory.CreateDbContext();

        ExecuteOperation((context) =>
        {
            context.Database.Migrate();
        });
    }

    protected bool ExecuteOperation(Action<LicensingContext> operation)
    {
        var result = false;
        try
        {
            lock (_dbAccess)
            {
                _policy.Execute(() =>
                {
                    operation(_dbContext);
                    result = true;
                });
            }

            if (!result && _previousDbAccessResult)
            {
                throw new Exception("Couldn't execute operation on database.");
            }

            return true;
        }
        catch (Exception err)
        {
            Log.For(this).Here().Error(err, "Database operation error.");
            // The failed context is thrown away, so its tracked and unsaved changes do not carry
            // into the next operation.
            _dbContext.Dispose();
            _dbContext = _contextFactory.CreateDbContext();
        }

        _previousDbAccessResult = result;
        return false;
    }
}
