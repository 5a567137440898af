namespace InTouch.InstallUtility.Services
{
    /// <summary>
    /// Applies waiting pipe events for install/uninstall
    /// </summary>
    public interface IHandleIPCEvents : IDisposable
    {
        /// <summary>
        /// Waits for install/uninstall complition event
        /// </summary>
        /// <returns>Event result and return code</returns>
        (bool result, int returnCode) WaitForEvent();

        /// <summary>
        /// Waits for install/uninstall complition event
        /// </summary>
        /// <returns>Event result and return code</returns>
        (bool result, int returnCode) WaitForEvent(CancellationToken token);
    }
}
