/*
 * Each call returns a newly constructed InTouchContext, not a shared instance.
 */
namespace InTouch.Sqlite.Context;

internal class ContextFactory : IContextFactory
{
    public IDbContext GetNewDbContext()
    {
        return new InTouchContext();
    }
}
