using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Serilog;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Defines the disk file manager
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FileManager : IFileManager
    {
        #region Private fields

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger _logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FileManager"/> class
        /// </summary>
        public FileManager()
        {
            // The logger is scoped to this class so its entries can be filtered by source.
            _logger = Log.ForContext<FileManager>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Show the open file dialogue to select the file
        /// </summary>
        /// <param name="initialDirectory"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public string SearchFile(string initialDirectory = null, string filter = null)
        {
            // Configure open file dialog box
            var dlg = new OpenFileDialog()
            {
                Filter = !String.IsNullOrEmpty(filter)
                        ? filter
                        : "Image files (*.png;*.jpg)|*.png;*.jpg|All files (*.*)|*.*",
                InitialDirectory = !String.IsNullOrEmpty(initialDirectory)
                                    ? initialDirectory
                                    : Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            };

            // Open document
            var result = dlg.ShowDialog();
            // A null result (dialog closed without a choice) and false both count as cancelled and
            // give null.
            if (!result.GetValueOrDefault())
                return null;

            // This is the full path of the chosen file, not just its name.
            return dlg.FileName;
        }

        /// <summary>
        /// Copy the file from the source path to the target path
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="targetPath"></param>
        /// <param name="newFileName"></param>
        /// <returns></returns>
        public string CopyFile(string filePath, string targetPath, string newFileName = null)
        {
            string safeFileName;
            // A new name takes the source file's extension, so the caller passes only the bare
            // name, e.g. "probe1" plus "C:\a\img.png" gives "probe1.png".
            if (!String.IsNullOrEmpty(newFileName))
            {
                var ext = Path.GetExtension(filePath);
                // A source without an extension gives null instead of copying to a file with no
                // extension.
                if (String.IsNullOrEmpty(ext))
                    return null;

                safeFileName = newFileName + ext;
            }
            else
            {
                // Without a new name, the source file name is kept; a path ending in a separator
                // has no file name and gives null.
                safeFileName = Path.GetFileName(filePath);
                if (String.IsNullOrEmpty(safeFileName))
                    return null;
            }

            var destFile = Path.Combine(targetPath, safeFileName);
            // An existing file with the same name in the target folder is overwritten; copy errors
            // are not caught and reach the caller.
            File.Copy(filePath, destFile, true);

            return destFile;
        }

        /// <summary>
        /// Open the file save dialogue to select the file name and path
        /// </summary>
        /// <param name="fileName">The file name 'My file name'</param>
        /// <param name="filePath">The file path 'D:\Temp\'</param>
        /// <param name="filter">Filter files 'Config files (.xml)|.xml|All Files (*.*)|*.* '</param>
        /// <returns></returns>
        public string SelectFileNameAndPath(string fileName = null, string filePath = null, string filter = null)
        {
            // Configure save file dialog box
            var dlg = new SaveFileDialog();
            // With no filter, the dialog's default filter is left as it is, unlike SearchFile,
            // which falls back to image files.
            if (!String.IsNullOrEmpty(filter))
                dlg.Filter = filter;

            // With no folder given, the dialog opens in the user's Documents folder.
            dlg.InitialDirectory = !String.IsNullOrEmpty(filePath) ? filePath : Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            if (!String.IsNullOrEmpty(fileName))
                dlg.FileName = fileName;

            // Open document
            var result = dlg.ShowDialog();
            // Null or false from the dialog means the user cancelled, so null is returned.
            if (!result.GetValueOrDefault())
                return null;

            return dlg.FileName;
        }

        /// <summary>
        /// Writes the whole text as UTF-8, replacing any existing file; failures are logged and
        /// reported as false, not thrown.
        /// </summary>
        public bool SaveFile(string path, string contents)
        {
            try
            {
                // The .NET UTF-8 encoding instance used here writes a byte order mark at the start
                // of the file.
                File.WriteAllText(path, contents, Encoding.UTF8);
                _logger.Information("Save file {FilePath}", path);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error saving file {FilePath}", path);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Opens a file with the application configured to handle the specified file type
        /// </summary>
        /// <param name="fileNameAndPath">Full name and path of the file to be opened</param>
        /// <returns>True in success, else return False</returns>
        public bool OpenFileWithDefaultHandler(string fileNameAndPath)
        {
            try
            {
                // The shell opens the path with the application registered for its file type; an
                // unknown type or a missing file throws and is reported as false.
                System.Diagnostics.Process.Start(fileNameAndPath);
                _logger.Information("Open file {FilePath}", fileNameAndPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error opening file {FilePath}", fileNameAndPath);
                return false;
            }

            return true;
        }

        #endregion
    }
}
