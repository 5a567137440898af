namespace InTouch.Workflows.MediatR.CommandHandlers.Healing;

using Conventions;
using FilesManagement.Services.FileSystem;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.Workflows.Services.Configurations;
using InTouch.MediatR.Definitions;
using Services.Healing;
using Sqlite.Repositories.Applications;
using Sqlite.Repositories.Settings;
using StateMachine.Generated;


/// <summary>
/// Handles the purge step of the healing flow by deleting files that the healing repository reports
/// as invalid, first from each installed version's folder, then from the legacy repository, then
/// from the current repository.
/// </summary>
public class PurgeInvalidFilesCommandHandler : TestableAsyncRequestHandler<HealingStates.PurgeInvalidFiles>
{
    private readonly IApplicationRepository _applicationRepository;
    private readonly IHealingRepository _healingRepository;
    private readonly IFileSystemController _fileSystemController;
    private readonly ISettingsRepository _settingsRepository;
    private readonly IHealingConfigurationsProvider _configurationsProvider;


    public PurgeInvalidFilesCommandHandler
    (
        IApplicationRepository applicationRepository,
        IHealingRepository healingRepository,
        IFileSystemController fileSystemController,
        ISettingsRepository settingsRepository,
        IHealingConfigurationsProvider configurationsProvider
    )
    {
        _applicationRepository = applicationRepository;
        _healingRepository = healingRepository;
        _fileSystemController = fileSystemController;
        _settingsRepository = settingsRepository;
        _configurationsProvider = configurationsProvider;
    }


    protected override Task Handle(HealingStates.PurgeInvalidFiles notification, CancellationToken cancellationToken)
    {
        // When the service has just been upgraded, no purge is done at all, so it is skipped even
        // when the purge setting is enabled.
        if (_configurationsProvider.ServiceUpgraded)
        {
            return Task.CompletedTask;
        }

        if (!_settingsRepository.PurgeInvalidFilesEnabled) return Task.CompletedTask;

        // The three purges are independent: each one lists its own folder, checks it and deletes
        // only its own invalid files.
        PurgeAppsInstallFolder();
        PurgeLegacyRepositoryFolder();
        PurgeRepositoryFolder();

        return Task.CompletedTask;
    }


    /// <summary>
    /// Purge invalid files for each installed application
    /// </summary>
    private void PurgeAppsInstallFolder()
    {
        // Only installed versions are visited, so folders of versions that are not installed are
        // never scanned here.
        var allInstalledVersions = _applicationRepository.GetManifestWithOutFilesAndChannelForInstalledVersions();

        if (!allInstalledVersions.Any()) return;

        foreach (var installedVersion in allInstalledVersions)
        {
            // Filter all installed files in the application installer folder.
            var appVersionFolder = InTouchEnvironment.AppVersionRepositoryFolder(installedVersion.Name, installedVersion.FullVersionName);
            var installedVersionFiles = GetFilesFromFolder(appVersionFolder);

            // If any files were discovered, check all of them for invalid content to mark them for removal.
            if (!installedVersionFiles.Any()) continue;

            // The check is keyed by application name and full version name, so files are judged
            // against that exact version only.
            var invalidFiles = _healingRepository.CheckInvalidFilesForApp(installedVersion.Name, installedVersion.FullVersionName,
                                                                          installedVersionFiles);

            if (!invalidFiles.Any()) continue;

            appVersionFolder = InTouchEnvironment.AppVersionRepositoryFolder(installedVersion.Name, installedVersion.FullVersionName);
            // Each invalid file is rebuilt as folder, then destination path, then name, for
            // example a file "a.dll" with destination "bin" becomes the version folder followed by
            // "bin" and then "a.dll".
            var filesPath = invalidFiles.Select((file) => Path.Combine(appVersionFolder, file.DestinationPath, file.Name)).ToList();

            // Now delete all invalid files from file system.
            DeleteFilesFromFileSystem(filesPath);
        }


    }


    /// <summary>
    /// Purge invalid files inside the legacy file repository folder.
    /// </summary>
    private void PurgeLegacyRepositoryFolder()
    {
        var legacyFilesRepository = InTouchEnvironment.LegacyFilesRepositoryFolder;

        // Get all legacy files from legacy file repository.
        var legacyFilesInRepository = GetFilesFromFolder(legacyFilesRepository.FullName).ToList();

        if (!legacyFilesInRepository.Any()) return;

        // Check if these files are valid.
        var invalidFiles = _healingRepository.CheckInvalidLegacyFilesInRepository(legacyFilesInRepository);

        if (!invalidFiles.Any()) return;

        // Files are deleted at the path built from their name by the legacy repository convention,
        // not at the path they were found under.
        var filesPath = invalidFiles
            .Select((file) => InTouchEnvironment.LegacyFileNotEncodedPathAtRepository(file.Name))
            .ToList();

        // Now delete all invalid files from file system.
        DeleteFilesFromFileSystem(filesPath);
    }


    /// <summary>
    /// Purge invalid files inside the latest file repository folder.
    /// </summary>
    private void PurgeRepositoryFolder()
    {
        var filesRepository = InTouchEnvironment.FilesRepositoryFolder;

        // Get all files from file repository.
        var filesInRepository = GetFilesFromFolder(filesRepository.FullName).ToList();

        if (!filesInRepository.Any()) return;

        // Check if these files are valid.
        var invalidFiles = _healingRepository.CheckInvalidFilesInRepository(filesInRepository);

        if (!invalidFiles.Any()) return;

        // As with the legacy folder, the delete path comes from the repository naming convention
        // applied to the file name.
        var filesPath = invalidFiles
            .Select((file) => InTouchEnvironment.FileNotEncodedPathAtRepository(file.Name))
            .ToList();

        // Now delete all invalid files from file system.
        DeleteFilesFromFileSystem(filesPath);
    }


    /// <summary>
    /// Get all existing files without directory from <paramref name="path" />
    /// </summary>
    /// <param name="path">The folder path to retrieve files from.</param>
    /// <returns>A list of type <see cref="FileToValidate" /> containing all existing files.</returns>
    private List<FileToValidate> GetFilesFromFolder(string path)
    {
        var repoDir = new DirectoryInfo(path);
        // The search is recursive, so files in every subfolder are included.
        var files = _fileSystemController.GetFilesFromDirectory(repoDir, "*", SearchOption.AllDirectories);
        // Each parsed entry becomes a file to validate from its two parts, so paths are handed to
        // the repository in the form that the parser returns.
        return _fileSystemController.ParseFilesFullPath(repoDir, files)
                                    .Select((f) => new FileToValidate(f.Item1, f.Item2))
                                    .ToList();
    }


    /// <summary>
    /// Delete all files from the file system.
    /// </summary>
    /// <param name="filesPath"> All files to be removed.</param>
    private void DeleteFilesFromFileSystem(IEnumerable<string> filesPath)
    {
        // Deletions run one after another, and if one throws, the remaining files in the list are
        // not deleted.
        foreach (var file in filesPath)
        {
            _fileSystemController.DeleteFile(file);
        }
    }

}
