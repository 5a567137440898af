namespace InTouch.SymlinksManagement.Services;

/// <summary>
/// The folder of one app version, filled with its files from the repository.
/// </summary>
public interface IVersionFolderManager
{
    bool CreateNewVersionFolder(string app, string version, IReadOnlyCollection<(string FileHash, string RelativePath)> files);

    bool RemoveVersionFolder(string app, string version);

    bool RemoveLinkedFolder(string app);
}
