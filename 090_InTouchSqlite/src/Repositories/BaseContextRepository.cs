/*
 * Base for repositories that get contexts from the factory and run saves one at a time, per
 * repository instance.
 */
using InTouch.Sqlite.Context;

namespace InTouch.Sqlite.Repositories;

internal abstract class BaseContextRepository(IContextFactory contextFactory)
{
    /// <summary>
    /// Each read calls the factory again, so keep the returned context rather than reading the
    /// property twice.
    /// </summary>
    public IDbContext UnitOfWork => contextFactory.GetNewDbContext();
    
    private readonly SemaphoreSlim _saveLock = new(1, 1);

    protected async Task<int> SaveAsync(IDbContext context, CancellationToken cancellationToken = default)
    {
        await _saveLock.WaitAsync(cancellationToken);
        try
        {
            return await context.SaveChangesAsync(cancellationToken);
        }
        finally
        {
            _saveLock.Release();
        }
    }
}
