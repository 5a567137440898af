namespace GarviTor.WPF
{
    /// <summary>
    /// Names and titles a GarviTor Windows app gives the shared app base.
    /// </summary>
    public abstract class GarviTorWindowsAppInfo
    {
        /// <summary>
        /// App title: the name of the window
        /// </summary>
        public abstract string ApplicationScreenTitle { get; }

        /// <summary>
        /// Folder (under the common application data folder) for internal file storage and exception logs
        /// </summary>
        public abstract string ApplicationFolderPaths { get; }

        /// <summary>
        /// Prefix of the exception log file names, to tell the tool that wrote them
        /// </summary>
        public abstract string ExceptionLogPrefix { get; }

        /// <summary>
        /// Title of the messages / warnings displayed to the user
        /// </summary>
        public abstract string DialogueTitle { get; }
    }
}
