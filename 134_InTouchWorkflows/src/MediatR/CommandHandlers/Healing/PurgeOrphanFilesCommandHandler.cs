/*
 * Removes orphaned files in two passes, legacy files first and then current files. In each pass
 * the files repository unregisters the orphans and returns what it removed. Only those returned
 * entries are turned into repository paths and deleted from disk, so the repository removal always
 * comes before the file deletion.
 */
namespace InTouch.Workflows.MediatR.CommandHandlers.Healing;

using Conventions;
using Services.Healing;
using Sqlite.Repositories.Files;
using FilesManagement.Services.FileSystem;
using InTouch.MediatR.Definitions;
using Sqlite.Repositories.Settings;
using StateMachine.Generated;



public class PurgeOrphanFilesCommandHandler : TestableAsyncRequestHandler<HealingStates.PurgeOrphanFiles>
{
    private readonly IFilesRepository                      _filesRepository;
    private readonly IFileSystemController                 _fileSystemController;
    private readonly ISettingsRepository                   _settingsRepository;


    public PurgeOrphanFilesCommandHandler
    (
        IFilesRepository filesRepository,
        IFileSystemController fileSystemController,
        ISettingsRepository settingsRepository
    )
    {
        _filesRepository = filesRepository;
        _fileSystemController = fileSystemController;
        _settingsRepository = settingsRepository;
    }


    protected override async Task Handle(HealingStates.PurgeOrphanFiles notification, CancellationToken cancellationToken)
    {
        // When the setting is off, neither pass runs and nothing is unregistered or deleted.
        if (!_settingsRepository.PurgeOrphanFilesEnabled) return;

        await PruneLegacyFiles();

        await PruneFiles();
    }

    private async Task PruneLegacyFiles()
    {
        var orphanLegacyFiles = await _filesRepository.UnregisterOrphanLegacyFiles();
        // This pass has no empty check, so an empty result from the unregister call simply deletes
        // nothing.
        orphanLegacyFiles.Select((file) => InTouchEnvironment.LegacyFilePathAtRepository(file))
                         .ToList()
                         .ForEach((filePath) => _fileSystemController.DeleteFile(filePath));

    }


    private async Task PruneFiles()
    {
        var orphanFiles = _filesRepository.GetOrphanFiles();

        if (!orphanFiles.Any()) return;

        var orphanFilesAsTuples = orphanFiles.Select
        (
            (orphanFile) => (orphanFile.ContextId, orphanFile.Hash)
        )
        .ToList();

        // Orphans go in as (ContextId, Hash) pairs, but only the returned hashes are used, so one
        // file path is built and deleted per hash that the repository reports as removed.
        var deletedFiles = await _filesRepository.UnregisterOrphanFiles(orphanFilesAsTuples);
        deletedFiles.Select((hash) => InTouchEnvironment.FilePathAtRepository(hash))
                    .ToList()
                    .ForEach((filePath) => _fileSystemController.DeleteFile(filePath));
    }

}
