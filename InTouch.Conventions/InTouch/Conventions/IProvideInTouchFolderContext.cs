namespace InTouch.Conventions;

/// <summary>
/// The folders InTouch works in; the installed one, or a local one for offline setups.
/// </summary>
public interface IProvideInTouchFolderContext
{
    DirectoryInfo RootFolder { get; }
    DirectoryInfo LogsFolder { get; }
    DirectoryInfo RepositoryFolder { get; }
    DirectoryInfo ManifestsRepositoryFolder { get; }
    DirectoryInfo FilesRepositoryFolder { get; }
    DirectoryInfo TrashFolder { get; }
    DirectoryInfo PrerequisiteLogsFolder { get; }

    string FilePathAtRepository(string hash);

    string PathToFileFromHash(DirectoryInfo searchDirectory, string hash);
}
