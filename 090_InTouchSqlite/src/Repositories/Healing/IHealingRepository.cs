/*
 * Queries unfinished installations, stages and pending restarts, and checks repository files
 * against stored records. Legacy and FileV2 checks are declared separately, and each Check method
 * takes the files to validate and returns a List of FileToValidate.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;

namespace InTouch.Sqlite.Repositories.Healing;

public interface IHealingRepository
{
    IReadOnlyCollection<RunningInstallation> GetRunningInstallations();
    IReadOnlyCollection<RunningStage> GetRunningStages();
    IEnumerable<PendingRestartApp> GetPendingRestartInstallations();
    bool CanResumeFromPreRequisiteInstallation(string app, string version, OperationType context);
    IReadOnlyCollection<ManifestFile> GetLegacyRepositoryFiles();
    IReadOnlyCollection<FileV2> GetRepositoryFiles();
    List<FileToValidate> CheckInvalidFilesForApp(string app, string version, IEnumerable<FileToValidate> filesToValidate);
    List<FileToValidate> CheckInvalidLegacyFilesInRepository(IEnumerable<FileToValidate> filesToValidate);
    List<FileToValidate> CheckInvalidFilesInRepository(IEnumerable<FileToValidate> filesToValidate);
    IReadOnlyCollection<RunningOp> GetRootOperations(IEnumerable<RunningOp> operations);
}

/// <summary>
/// Pairs a context id with a hash, like FileV2's composite key; as a readonly record struct it
/// compares by value.
/// </summary>
public readonly record struct FileHash(Guid ContextId, string Hash);
