using System.IO;
using InTouch.Conventions;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.SymlinksManagement.Services;

namespace InTouch.FilesManagement.Services.Symlink;

/// <summary>
/// What LinkedAppFolderManager offers its callers.
/// </summary>
public interface ILinkedAppFolderManager
{
    IFileSystemController FileSystemController { get; }
    ISymbolicLink SymbolicLink { get; }
    void CreateAppFolderAndUpdateLink(string appName, string version);
}
