/*
 * Maps the folder layout under one root directory: the logs, repository, manifests and files
 * folders, a Trash folder, and the path of a file stored under its hash. Each property builds a
 * new DirectoryInfo on every read and creates nothing on disk.
 */
using System.IO;
using System.Web;
using InTouch.Conventions;

namespace InTouch.SetupContentFileDownloader
{
    public class LocalInTouchFolderContext : IProvideInTouchFolderContext
    {
        private readonly string _rootFolder;

        public LocalInTouchFolderContext(string rootFolder)
        {
            _rootFolder = rootFolder;
        }

        public DirectoryInfo RootFolder => new(_rootFolder);
        public DirectoryInfo LogsFolder => new(Path.Combine(_rootFolder, InTouchEnvironment.LogsSubfolderName));
        public DirectoryInfo RepositoryFolder => new(Path.Combine(RootFolder.FullName, InTouchEnvironment.RepositorySubfolderName));
        public DirectoryInfo ManifestsRepositoryFolder => new(Path.Combine(RepositoryFolder.FullName, InTouchEnvironment.ManifestsSubfolderName));
        public DirectoryInfo FilesRepositoryFolder => new(Path.Combine(RepositoryFolder.FullName, InTouchEnvironment.LegacyFilesSubfolderName));
        public DirectoryInfo TrashFolder => new(Path.Combine(_rootFolder, "Trash"));

        public DirectoryInfo PrerequisiteLogsFolder => new(Path.Combine(RootFolder.FullName, InTouchEnvironment.LogsSubfolderName, "PrerequisiteLogs"));

        public string FilePathAtRepository(string hash) => PathToFileFromHash(FilesRepositoryFolder, hash);

        /// <summary>
        /// The hash is URL-encoded to form the file name, so a hash such as "ab/c+" becomes
        /// "ab%2fc%2b" instead of introducing a path separator.
        /// </summary>
        public string PathToFileFromHash(DirectoryInfo searchDirectory, string hash)
        {
            var hashTransformed = HttpUtility.UrlEncode(hash) ?? throw new System.NullReferenceException($"Encoded name for file hash {hash} cannot be null");
            return Path.Combine(searchDirectory.FullName, hashTransformed);
        }
    }
}
