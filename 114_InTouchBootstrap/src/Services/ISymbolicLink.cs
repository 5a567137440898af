/*
 * Resolves a path through a symbolic link to its target.
 */
namespace InTouch.Bootstrap.Services
{
    public interface ISymbolicLink
    {
        string GetRealPath(string path);
    }
}
