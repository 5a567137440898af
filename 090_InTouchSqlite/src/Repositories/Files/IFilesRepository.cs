/*
 * Registers, checks and removes repository files in two forms: legacy File keyed by hash and
 * FileV2 keyed by context and hash. Listing and unregistering orphans exist for both forms.
 */
using InTouch.Domain;
using File = InTouch.Domain.File;

namespace InTouch.Sqlite.Repositories.Files;

public interface IFilesRepository
{
    IEnumerable<File> Files { get; }
    bool Exists(string file);
    Task RegisterLegacyFiles(IReadOnlyCollection<File> batch);
    Task RegisterFiles(IReadOnlyCollection<FileV2> batch);
    Task<List<string>> UnregisterOrphanLegacyFiles();

    Task<List<string>> UnregisterOrphanFiles(IEnumerable<(Guid ContextId, string Hash)> filesToRemove);

    List<File> GetOrphanLegacyFiles();
    List<FileV2> GetOrphanFiles();
}
