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
    public DirectoryInfo FilesRepositoryFolder => InTouchEnvironment.FilesRepositoryFolder;
    public DirectoryInfo TrashFolder => InTouchEnvironment.TrashFolder;
    public DirectoryInfo PrerequisiteLogsFolder => InTouchEnvironment.PrerequisiteLogsFolder;

    public string FilePathAtRepository(string hash) => InTouchEnvironment.FilePathAtRepository(hash);

    public string PathToFileFromHash(DirectoryInfo searchDirectory, string hash)
    {
        var hashTransformed = HttpUtility.UrlEncode(hash) ?? throw new NullReferenceException($"Encoded name for file hash {hash} cannot be null");
        return Path.Combine(searchDirectory.FullName, hashTransformed);
    }
}
