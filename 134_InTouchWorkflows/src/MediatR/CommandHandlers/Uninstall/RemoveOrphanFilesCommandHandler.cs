/*
 * Deletes the files left behind by an uninstalled version. It first unlinks the version's legacy
 * and manifest files in the application repository. It then asks the files repository which of
 * those are now orphans, unregistering them, and deletes each returned hash's file from the
 * repository folder. Unlinking has to come first, because the orphan queries only see files that
 * have already lost their last version link.
 */
using InTouch.Conventions;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Sqlite.Repositories.Files;
using static InTouch.Workflows.StateMachine.Generated.InstallationStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Uninstall;

public class RemoveOrphanFilesCommandHandler(IFilesRepository _filesRepository, IApplicationRepository _applicationRepository, IFileSystemController _fileSystemController)
    : TestableAsyncRequestHandler<RemoveOrphanFiles>
{
    protected override async Task Handle(RemoveOrphanFiles payload, CancellationToken cancellationToken)
    {
        await _applicationRepository.UnlinkLegacyFilesToVersion(payload.Manifest.Name, payload.Manifest.FullVersionName);
        
        // unregister orphan legacy files
        List<string> legacyFilesToErase = await _filesRepository.UnregisterOrphanLegacyFiles();
        
        // unregister files that refer only to the version being uninstalled
        IEnumerable<(Guid id, string hash)> manifestFilesUnlinkedFromVersion = await _applicationRepository.UnlinkFilesToVersion(payload.Manifest.Name, payload.Manifest.FullVersionName);
        List<string> filesToErase = await _filesRepository.UnregisterOrphanFiles(manifestFilesUnlinkedFromVersion);

        // Legacy hashes and current hashes resolve to paths through different helpers, so each
        // list is mapped on its own before the two are joined and deleted one by one.
        legacyFilesToErase
            .Select(fileHash => InTouchEnvironment.LegacyFilePathAtRepository(fileHash))
            .Concat(filesToErase.Select(fileHash => InTouchEnvironment.FilePathAtRepository(fileHash)))
            .ToList()
            .ForEach(filePath => _fileSystemController.DeleteFile(filePath));
    }
}
