namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the file manager.
    /// </summary>
    public interface IFileManager
    {
        /// <summary>
        /// Lets the user pick a file, optionally starting in a directory and limited by a filter;
        /// returns the chosen path.
        /// </summary>
        string SearchFile(string initialDirectory = null, string filter = null);

        /// <summary>
        /// Copies a file into the target path, optionally renaming it, and returns the resulting
        /// path.
        /// </summary>
        string CopyFile(string filePath, string targetPath, string newFileName = null);

        /// <summary>
        /// Lets the user choose a file name and location, with optional starting values and filter.
        /// </summary>
        string SelectFileNameAndPath(string fileName = null, string filePath = null, string filter = null);

        /// <summary>
        /// Save a file with the given information.
        /// </summary>
        /// <param name="path">Path to save the file.</param>
        /// <param name="contents">Contents to save on the file.</param>
        bool SaveFile(string path, string contents);

        /// <summary>
        /// Open a file with the system default handler progrram setup for the file extension.
        /// </summary>
        /// <param name="fileNameAndPath">File name and path to open.</param>
        bool OpenFileWithDefaultHandler(string fileNameAndPath);
    }
}
