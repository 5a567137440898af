namespace VELNONOR.Shell
{
    /// <summary>
    /// Marks a service of the application shell (notifications, settings, jump list, windows, ...).
    /// </summary>
    public interface IShellService
    {
    }
}
