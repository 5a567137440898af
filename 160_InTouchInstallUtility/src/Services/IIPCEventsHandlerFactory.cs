namespace InTouch.InstallUtility.Services
{
    /// <summary>
    /// Each returned handler is disposable and should be disposed once its event has been awaited.
    /// </summary>
    public interface IIPCEventsHandlerFactory
    {
        ///<summary>
        /// Creates IHandleIPCEvents interface for uninstall events
        ///</summary>
        IHandleIPCEvents UninstallHandler(string app);

        ///<summary>
        /// Creates IHandleIPCEvents interface for install events
        ///</summary>
        IHandleIPCEvents InstallHandler(string app, string version, string channel);
    }
}
