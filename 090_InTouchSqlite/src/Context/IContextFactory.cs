/*
 * Supplies a new IDbContext on each call to GetNewDbContext.
 */
namespace InTouch.Sqlite.Context
{
    public interface IContextFactory
    {
        IDbContext GetNewDbContext();
    }
}
