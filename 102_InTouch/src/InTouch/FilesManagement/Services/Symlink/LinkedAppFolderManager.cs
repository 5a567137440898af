using System.IO;
using InTouch.Conventions;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.SymlinksManagement.Services;

namespace InTouch.FilesManagement.Services.Symlink;

/// <summary>
/// Points the app's installation folder at one version folder through a symbolic link.
/// </summary>
public class LinkedAppFolderManager : ILinkedAppFolderManager
{
    public IFileSystemController FileSystemController { get; }
    public ISymbolicLink SymbolicLink { get; }

    public LinkedAppFolderManager(IFileSystemController fileSystemController, ISymbolicLink symbolicLink)
    {
        FileSystemController = fileSystemController;
        SymbolicLink = symbolicLink;
    }

    public void CreateAppFolderAndUpdateLink(string appName, string version)
    {
        var linkedFolder = InTouchEnvironment.AppInstallationFolder(appName);

        // The folder is ensured first, so the existence check below sees it whenever the ensure
        // call creates it, and the update branch is then taken.
        FileSystemController.EnsureFolderExistsAndCreate(new DirectoryInfo(linkedFolder));
        
        var versionFolder = InTouchEnvironment.AppVersionRepositoryFolder(appName, version);

        if (FileSystemController.DirectoryExists(linkedFolder))
        {
            // Both link calls request elevation.
            SymbolicLink.UpdateSymbolicLink(linkedFolder, versionFolder, asAdministrator: true);
            return;
        }

        SymbolicLink.SoftLink(linkedFolder, versionFolder, asAdministrator: true);
    }
}
