/*
 * Stands in for the file registration store. Registering legacy or new files completes at once and
 * stores nothing. Files is never assigned and stays null, and every query or unregister method
 * throws NotImplementedException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using InTouch.Domain;
using InTouch.Sqlite.Repositories.Files;

namespace InTouch.SetupContentFileDownloader
{
    public class StubbedFilesRepository : IFilesRepository
    {
        public IEnumerable<File> Files { get; }

        public bool Exists(string file)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Completed tasks let steps that register each batch continue without a database. Because
        /// nothing is kept, Exists has no data to answer from and throws.
        /// </summary>
        public Task RegisterLegacyFiles(IReadOnlyCollection<File> batch)
        {
            return Task.CompletedTask;
        }

        public Task RegisterFiles(IReadOnlyCollection<FileV2> batch)
        {
            return Task.CompletedTask;
        }

        public Task<List<string>> UnregisterOrphanLegacyFiles()
        {
            throw new System.NotImplementedException();
        }

        public Task<List<string>> UnregisterOrphanFiles(IEnumerable<(System.Guid Context, string Hash)> filesToRemove)
        {
            throw new System.NotImplementedException();
        }

        public List<File> GetOrphanLegacyFiles()
        {
            throw new System.NotImplementedException();
        }

        public List<FileV2> GetOrphanFiles()
        {
            throw new System.NotImplementedException();
        }
    }
}
