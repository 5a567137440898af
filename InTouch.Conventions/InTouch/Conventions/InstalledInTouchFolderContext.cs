using System.Web;

namespace InTouch.Conventions;

/// <summary>
/// The folders of the InTouch installed on this machine (see <see cref="InTouchEnvironment"/>).
/// </summary>
public class InstalledInTouchFolderContext : IProvideInTouchFolderContext
{
    public DirectoryInfo RootFolder => InTouchEnvironment.RootFolder;
    public DirectoryInfo LogsFolder => InTouchEnvironment.LogsFolder;
    public DirectoryInfo RepositoryFolder => InTouchEnvironment.RepositoryFolder;
    public DirectoryInfo ManifestsRepositoryFolder => InTouchEnvironment.ManifestsRepositoryFolder;
    // The downloader's files go where the version's files are registered and the prerequisite
    // installers are run from: the repository's Files folder (FilesV2 holds the Files SDK's).
    public DirectoryInfo FilesRepositoryFolder => InTouchEnvironment.LegacyFilesRepositoryFolder;
    public DirectoryInfo TrashFolder => InTouchEnvironment.TrashFolder;
    public DirectoryInfo PrerequisiteLogsFolder => InTouchEnvironment.PrerequisiteLogsFolder;

    public string FilePathAtRepository(string hash) => InTouchEnvironment.LegacyFilePathAtRepository(hash);

    public string PathToFileFromHash(DirectoryInfo searchDirectory, string hash)
    {
        var hashTransformed = HttpUtility.UrlEncode(hash) ?? throw new NullReferenceException($"Encoded name for file hash {hash} cannot be null");
        return Path.Combine(searchDirectory.FullName, hashTransformed);
    }
}
