/*
 * Points an application's fixed installation folder at the folder of one of its versions through a
 * symbolic link. It creates the apps installation folder and the version folder when missing. If
 * the application's folder already exists, the link is updated to the new version, otherwise a new
 * soft link is made, both as administrator.
 */
using System.IO;
using InTouch.Conventions;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.SymlinksManagement.Services;

namespace InTouch.FilesManagement.Services.Symlink;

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

        // The folder holding the link and the version folder are ensured first, so the link can be
        // made and always points at an existing target.
        FileSystemController.EnsureFolderExistsAndCreate(new DirectoryInfo(InTouchEnvironment.AppsInstallationFolder));
        FileSystemController.EnsureFolderExistsAndCreate(new DirectoryInfo(InTouchEnvironment.AppVersionRepositoryFolder(appName, version)));
        
        // Same path as the folder ensured just above, so the link target exists.
        var versionFolder = InTouchEnvironment.AppVersionRepositoryFolder(appName, version);

        // An existing installation folder is taken to be the link, which is redirected to the new
        // version instead of being created again.
        if (FileSystemController.DirectoryExists(linkedFolder))
        {
            SymbolicLink.UpdateSymbolicLink(linkedFolder, versionFolder, asAdministrator: true);
            return;
        }

        SymbolicLink.SoftLink(linkedFolder, versionFolder, asAdministrator: true);
    }
}
