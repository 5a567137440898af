/*
 * Wraps file, folder, JSON, access-rule and user-profile operations behind one service, and every
 * writing, deleting, moving or reading call first passes the path through CanManipulate.
 * CanManipulate accepts a path only when it starts with one of the roots in the static
 * _allowedDirectories list. A rejected path is logged, and the caller quietly returns, or gets
 * false, default or null. User folders are found by querying Win32_UserProfile through WMI, and
 * the logged-in user's desktop is found through the active console session's token.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Velnonor.Logging;
using Newtonsoft.Json;
using InTouch.Conventions;
using InTouch.Logging;
using InTouch.SymlinksManagement.Services;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace InTouch.FilesManagement.Services.FileSystem
{
    internal class FileSystemController : IFileSystemController
    {
        public FileSystemController(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Creates only the parent folder of the file, never the file itself; nothing happens when
        /// the path is outside the allowed roots, when Directory is null (a root path), or when the
        /// folder already exists.
        /// </summary>
        public void EnsureFilePathExistsAndCreate(FileInfo fileInfo)
        {
            if (!CanManipulate(fileInfo.FullName) || fileInfo.Directory == null || fileInfo.Directory.Exists)
                return;

            fileInfo.Directory.Create();
        }

        public void EnsureFolderExistsAndCreate(DirectoryInfo directoryInfo)
        {
            if (!CanManipulate(directoryInfo.FullName))
                return;

            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }
        }

        /// <summary>
        /// File.WriteAllBytes replaces any existing file at the path.
        /// </summary>
        public void Create(string path, byte[] bytes)
        {
            if (!CanManipulate(path))
                return;

            File.WriteAllBytes(path, bytes);
        }

        public bool DirectoryExists(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }

        public void CreateDirectory(string directoryPath)
        {
            if (!CanManipulate(directoryPath))
                return;

            Directory.CreateDirectory(directoryPath);
        }

        /// <summary>
        /// A missing directory counts as deleted and returns true; with disableLog set, failures
        /// still return false but are not logged.
        /// </summary>
        public bool DeleteDirectory(string path, bool disableLog = false)
        {
            if (!CanManipulate(path))
                return false;

            try
            {
                if (!Directory.Exists(path))
                {
                    return true;
                }

                var allFiles = Directory.GetFiles(path, "*", SearchOption.AllDirectories);

                // Read-only attributes are cleared on every nested file first, because a recursive
                // Directory.Delete fails on read-only files.
                foreach (var file in allFiles)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }

                Directory.Delete(path, true);
            }
            catch (Exception e)
            {
                if (!disableLog)
                {
                    _logger.LogServiceError("Unexpected error while deleting directory " + path, nameof(FileSystemController), e);
                }

                return false;
            }

            return true;
        }

        public bool MoveDirectory(string path, string destPath)
        {
            // The source and the destination must both lie under an allowed root.
            if (!CanManipulate(path) || !CanManipulate(destPath))
                return false;
            
            try
            {
                Directory.Move(path, destPath);
            }
            catch (Exception e)
            {
                _logger.LogServiceError("Unexpected error while moving directory " + path, nameof(FileSystemController), e);
                return false;
            }

            return true;
        }

        public void DeleteFile(string path)
        {
            // A missing file is ignored, but errors thrown by File.Delete reach the caller.
            if (!CanManipulate(path) || !FileExists(path))
                return;
            
            File.Delete(path);
        }

        public bool FileExists(string path) => File.Exists(path);

        /// <summary>
        /// Not guarded by CanManipulate; reads the version resource of any path.
        /// </summary>
        public string GetFileVersion(string path) => FileVersionInfo.GetVersionInfo(path).FileVersion;

        public bool CopyFile(string from, string to)
        {
            if (!CanManipulate(from) || !CanManipulate(to))
                return false;

            var origin = new FileInfo(from);
            if (!origin.Exists)
            {
                return false;
            }

            try
            {
                // File.Copy is called without overwrite, so an existing target throws, which is
                // logged and returned as false.
                File.Copy(origin.FullName, to);

                return true;
            }
            catch (Exception e)
            {
                _logger.LogServiceError($"Unexpected error while copying {from} to {to}", nameof(FileSystemController), e);

                return false;
            }
        }

        /// <summary>
        /// Searches recursively by default, and returns an empty array rather than throwing for a
        /// missing folder.
        /// </summary>
        public FileInfo[] GetFilesFromDirectory(DirectoryInfo path, string searchPattern, SearchOption searchOption = SearchOption.AllDirectories)
        {
            if (!path.Exists)
                return Array.Empty<FileInfo>();

            return path.GetFiles(searchPattern, searchOption);
        }

        public DirectoryInfo[] GetDirectories(DirectoryInfo path, string searchPattern = "*", SearchOption searchOption = SearchOption.AllDirectories)
        {
            if (!path.Exists)
                return Array.Empty<DirectoryInfo>();

            return path.GetDirectories(searchPattern, searchOption);
        }

        /// <summary>
        /// Not guarded; a missing directory makes EnumerateFileSystemEntries throw instead of
        /// reporting empty.
        /// </summary>
        public bool IsDirectoryEmpty(string path) => !Directory.EnumerateFileSystemEntries(path).Any();

        public T ReadAllTextFromFile<T>(string filePath)
        {
            // On a rejected path the caller gets default(T), which is null for reference types.
            if (!CanManipulate(filePath))
                return default;

            var fileContent = File.ReadAllText(filePath);
            return JsonConvert.DeserializeObject<T>(fileContent);
        }

        /// <summary>
        /// Undoes WriteAllTextEncodedToFile: file text is Base64-decoded, the bytes are read as
        /// ASCII, and the result is parsed as JSON.
        /// </summary>
        public T ReadAllTextEncodedFromFile<T>(string filePath)
        {
            if (!CanManipulate(filePath))
                return default;

            var fileContent = File.ReadAllText(filePath);
            var output = Convert.FromBase64String(fileContent);
            var fileContentDecoded = Encoding.ASCII.GetString(output);
            return JsonConvert.DeserializeObject<T>(fileContentDecoded);
        }

        public void WriteAllTextToFile(string path, object content)
        {
            if (!CanManipulate(path))
                return;

            // The null check comes after the guard, so null content for a rejected path returns
            // quietly instead of throwing.
            if (content == null)
                throw new ArgumentNullException(nameof(content));

            // A string is written verbatim; any other object is written as its JSON serialization.
            var output = content is string ? content as string : JsonConvert.SerializeObject(content);

            File.WriteAllText(path, output);
        }

        public void WriteAllTextEncodedToFile(string path, object content)
        {
            if (!CanManipulate(path))
                return;

            if (content == null)
                throw new ArgumentNullException(nameof(content));

            string jsonContent = content is string ? content as string : JsonConvert.SerializeObject(content);
            // The same string-or-JSON text is turned into ASCII bytes and stored as Base64.
            var output = Convert.ToBase64String(Encoding.ASCII.GetBytes(jsonContent));

            File.WriteAllText(path, output);
        }

        public byte[] ReadBytes(string path)
        {
            if (!CanManipulate(path))
                return null;

            return File.ReadAllBytes(path);
        }

        public IEnumerable<(string name, string relativePath)> ParseFilesFullPath(DirectoryInfo basePath, FileInfo[] files)
        {
            var escapedBasePathFullName = Regex.Escape(basePath.FullName);
            // Groups: 1 is the base path, 2 is the folder part between base and file, 3 is the
            // file name; e.g. base C:\A and file C:\A\b\c.txt give group 2 "\b" and group 3
            // "c.txt". Matching ignores case.
            var regex = new Regex($@"^({escapedBasePathFullName})(.*)\\([^\\]+)$", RegexOptions.IgnoreCase);
            // Files outside the base are dropped; the result is lazy, so the regex runs when the
            // caller enumerates it.
            return files
                .Where(file => regex.IsMatch(file.FullName))
                .Select(file =>
                {
                    var match = regex.Match(file.FullName).Groups;
                    var name = match[3].Value;
                    var partialPath = match[2].Value;
                    // The leading backslash is stripped, so the example yields ("c.txt", "b"); a
                    // file directly in the base has an empty group 2 and relative path "".
                    return (name, partialPath.Length == 0 ? partialPath : partialPath[1..]);
                });
        }
        
        public IEnumerable<string> UsersDesktops()
        {
            // The logged-in user's desktop is looked up separately and merged in below, since it
            // may be missing from the profile-based list.
            var desktop = GetDesktopPathForLoggedInUser();
            var desktops = GetAllUsersRootPath()
                .Select(directory => FileSystemConventions.UserDesktop(directory.Name))
                .Where(desktop => desktop.Exists)
                .Select(desktop => desktop.FullName)
                .ToList();

            // Contains compares the full paths exactly, so the same desktop with different letter
            // case would be added twice.
            if (desktop != null && desktop.Exists && !desktops.Contains(desktop.FullName))
                desktops.Add(desktop.FullName);

            return desktops;
        }
        
        public IEnumerable<DirectoryInfo> UsersRootFolder()
        {
            // Unlike UsersDesktops, this keeps only the profile-based folders that exist.
            return GetAllUsersRootPath()
                .Select(directory => FileSystemConventions.UserRootFolder(directory.Name))
                .Where(rootFolder => DirectoryExists(rootFolder.FullName)).ToList();
        }

        public void GrantReadAndExecuteToEveryone(string linkPath)
        {
            if (!CanManipulate(linkPath))
                return;

            // Read, read-and-execute and list-directory rights are combined into one allow rule.
            const FileSystemRights fileSystemRightsReadAndExecute = FileSystemRights.Read | FileSystemRights.ReadAndExecute | FileSystemRights.ListDirectory;

            var file = new FileInfo(linkPath);
            var accessControl = file.GetAccessControl();

            // The rule targets the world SID, and with no inheritance or propagation flags it
            // applies to this object alone.
            accessControl.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                fileSystemRightsReadAndExecute,
                InheritanceFlags.None,
                PropagationFlags.None,
                AccessControlType.Allow)
            );

            file.SetAccessControl(accessControl);
        }

        // Auxiliary methods
        private static IEnumerable<DirectoryInfo> GetAllUsersRootPath()
        {
            // Queries the non-special user profiles through WMI, keeping only those with a
            // non-empty LocalPath that exists on disk.
            var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_UserProfile WHERE Special = False");
            var users = new List<DirectoryInfo>();
            foreach (var item in searcher.Get())
            {
                var localPath = item["LocalPath"] as string ?? string.Empty;
                if (!string.IsNullOrEmpty(localPath))
                {
                    var directoryInfo = new DirectoryInfo(localPath);
                    if (directoryInfo.Exists)
                    {
                        users.Add(directoryInfo);
                    }
                }
            }

            return users;
        }

        private DirectoryInfo GetDesktopPathForLoggedInUser()
        {
            try
            {
                // Takes the user token of the session attached to the console and passes it to
                // SHGetFolderPath, so the lookup resolves the folder for that user.
                var sessionId = Kernel32.WTSGetActiveConsoleSessionId();
                Kernel32.WTSQueryUserToken(sessionId, out var userToken);

                const int path = 16;
                const int noCheck = 0;
                // The 260-character buffer receives the folder path written by SHGetFolderPath.
                var stringBuilder = new StringBuilder(260);
                Kernel32.SHGetFolderPath(IntPtr.Zero, path, userToken, noCheck, stringBuilder);

                return new DirectoryInfo(stringBuilder.ToString());
            }
            catch (Exception e)
            {
                // Any failure is a warning and yields null, which UsersDesktops treats as having
                // no extra desktop.
                _logger.Warn("Failed to obtain desktop folder for logged in user: " + e.Message);
                return null;
            }
        }

        private bool CanManipulate(string pathName)
        {
            // Blank entries are skipped, and the rest are case-insensitive prefix matches; e.g. a
            // path under UsersFolder passes while one on another root fails.
            var canManipulate = _allowedDirectories.Where(dir => !string.IsNullOrWhiteSpace(dir))
                .Any(dir => pathName.StartsWith(dir, StringComparison.InvariantCultureIgnoreCase));

            if (!canManipulate)
            {
                _logger.LogServiceError($"Can't manipulate [{pathName}]", nameof(FileSystemController), null);
            }

            return canManipulate;
        }

        // Fields
        private readonly ILogger _logger;

        /// <summary>
        /// Built once when the type initializes, from environment and convention values, and shared
        /// by every instance.
        /// </summary>
        private static readonly List<string> _allowedDirectories = new List<string>(5)
        {
            InTouchEnvironment.VelnonorFolder.FullName,
            InTouchEnvironment.AppsInstallationFolder,
            InTouchEnvironment.StartMenuRootFolder,
            FileSystemConventions.UsersFolder.FullName,
            SetupsEnvironment.AzureWorkerPath
        };
    }
}
