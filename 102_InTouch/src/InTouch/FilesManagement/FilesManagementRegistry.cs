/*
 * Registers the file-management services with the StructureMap container by mapping each service
 * interface to its concrete class. These cover file system access, symbolic links, fonts,
 * shortcuts, version folders, hashing, the Windows registry, checks for processes running in a
 * folder, and process monitoring. Every mapping is transient, so each resolution builds a new
 * instance and no registered service is shared between consumers.
 */
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.FilesManagement.Services.Fonts;
using InTouch.FilesManagement.Services.Hash;
using InTouch.FilesManagement.Services.Monitor;
using InTouch.FilesManagement.Services.Registry;
using InTouch.FilesManagement.Services.ShortCut;
using InTouch.FilesManagement.Services.Symlink;
using InTouch.SymlinksManagement.Services;
using StructureMap;

namespace InTouch.FilesManagement;

public class FilesManagementRegistry : Registry
{
    public FilesManagementRegistry()
    {
        For<IFileSystemController>()
            .Use<FileSystemController>()
            .Transient();

        For<ISymbolicLink>()
            .Use<SymbolicLink>()
            .Transient();

        For<IFontsInstaller>()
            .Use<FontsInstaller>()
            .Transient();

        For<IShortcutManager>()
            .Use<ShortcutManager>()
            .Transient();

        For<IVersionFolderManager>()
            .Use<VersionFolderManager>()
            .Transient();

        For<IHashCalculator>()
            .Use<HashCalculator>()
            .Transient();

        For<IRegistryManager>()
            .Use<RegistryManager>()
            .Transient();

        // The hives object comes from a factory lambda rather than a type, and the factory
        // property creates a new RegistryHives on each read, which matches the transient lifetime.
        For<IRegistryHives>()
            .Use(ctx => RegistryHivesFactory.RegistryHives)
            .Transient();

        For<IRunningProcessesCheckerInFolder>()
            .Use<FolderRunningProcessesChecker>()
            .Transient();

        For<IMonitorAProcess>()
            .Use<PathBasedProcessMonitor>()
            .Transient();

        For<ILinkedAppFolderManager>()
            .Use<LinkedAppFolderManager>()
            .Transient();
    }
}
