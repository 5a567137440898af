/*
 * Keeps two file tables in step with a caller's batches and with the link tables that reference
 * them: the legacy Files table, keyed by hash alone, and FilesV2, keyed by hash plus context id.
 * Each method takes a context from UnitOfWork and disposes it when the method ends. Registering
 * and unregistering run one at a time behind a shared semaphore, while the read methods do not
 * take it. Registration filters the batch against rows already stored, in memory, before saving;
 * removal deletes rows that no link row references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using InTouch.Domain;
using File = InTouch.Domain.File;
using InTouch.Sqlite.Context;

namespace InTouch.Sqlite.Repositories.Files
{
    internal class FilesRepository: BaseContextRepository, IFilesRepository
    {
        /// <summary>
        /// Static with a single permit, so writes from every instance of this repository run one at
        /// a time; each holder releases in a finally block, so a failed save does not leave it
        /// held.
        /// </summary>
        private static readonly SemaphoreSlim _filesSemaphoreSlim = new (1, 1);

        public IEnumerable<File> Files =>
            UnitOfWork.Files.ToList();
    
        public bool Exists(string fileHash)
        {
            using var context = UnitOfWork;
            return Exists(fileHash, context);
        }

        public async Task RegisterLegacyFiles(IReadOnlyCollection<File> batch)
        {
            await _filesSemaphoreSlim.WaitAsync();
            try
            {
                using var context = UnitOfWork;
                // Filtering happens in memory against the whole table; duplicates inside the
                // batch itself are reduced to one entry per hash.
                var nonexistentFiles = GetNonexistentLegacyFiles(batch, context)
                    .GroupBy(f => f.Hash).Select(g => g.First()).ToList();
                context.Files.AddRange(nonexistentFiles);
                await SaveAsync(context);
            }
            finally
            {
                _filesSemaphoreSlim.Release();
            }
        }

        public async Task RegisterFiles(IReadOnlyCollection<FileV2> batch)
        {
            await _filesSemaphoreSlim.WaitAsync();
            try
            {
                using var context = UnitOfWork;
                var nonexistentFiles = GetNonexistentFiles(batch, context)
                    .GroupBy(f => (f.Hash, f.ContextId)).Select(g => g.First()).ToList();
                context.FilesV2.AddRange(nonexistentFiles);
                await SaveAsync(context);
            }
            finally
            {
                _filesSemaphoreSlim.Release();
            }
        }

        public async Task<List<string>> UnregisterOrphanLegacyFiles()
        {
            await _filesSemaphoreSlim.WaitAsync();
            try
            {
                using var context = UnitOfWork;
                // The orphan list comes from GetOrphanLegacyFiles, which opens its own context.
                // When nothing is orphaned, the method skips saving and returns an empty list.
                var filesUnlinked = GetOrphanLegacyFiles();
                if (filesUnlinked.Any())
                {
                    context.Files.RemoveRange(filesUnlinked);
                    await SaveAsync(context);
                }
                return filesUnlinked.Select(file => file.Hash).ToList();
            }
            finally
            {
                _filesSemaphoreSlim.Release();
            }
        }

        public async Task<List<string>> UnregisterOrphanFiles(IEnumerable<(Guid ContextId, string Hash)> filesToRemove)
        {
            await _filesSemaphoreSlim.WaitAsync();
            try
            {
                using var context = UnitOfWork;
                // The join starts from the in-memory sequence, so it runs as LINQ to Objects over
                // the table's rows. It keeps only requested pairs that exist in FilesV2, then
                // drops those that still have a font link on the same context and hash. Example:
                // for requests (A,h1) and (B,h1) where only A has a link, only the B row is
                // removed.
                var filesUnlinked = filesToRemove
                    .Join(context.FilesV2,
                        fileToRemove => (fileToRemove.ContextId, fileToRemove.Hash),
                        fileDb => (fileDb.ContextId, fileDb.Hash),
                        (fileToRemove, fileDb) => (fileToRemove, fileDb))
                    .GroupJoin(context.FontLinksV2,
                        b => (b.fileToRemove.ContextId, b.fileToRemove.Hash),
                        fontLink => (fontLink.FileContextId, fontLink.FileHash),
                        (b, fontJoinResult) => (b, fontJoinResult))
                    .Where(b => !b.fontJoinResult.Any())
                    .Select(b => b.b.fileDb)
                    .ToList();

                context.FilesV2.RemoveRange(filesUnlinked);
                await SaveAsync(context);
                // This query runs after the save, so it sees the table without the removed rows. A
                // hash is returned only if no row with that hash remains in any context; in the
                // example, h1 is returned only if no other context still holds it.
                return filesUnlinked
                        .GroupJoin(context.FilesV2, 
                            fileUnlinked => fileUnlinked.Hash, 
                            fileDb => fileDb.Hash,
                            (fileUnlinked, fontJoinResult) =>(fileUnlinked, fontJoinResult))
                        .Where(b => !b.fontJoinResult.Any())
                        .Select(b=> b.fileUnlinked.Hash)
                        .ToList();
            }
            finally
            {
                _filesSemaphoreSlim.Release();
            }
        }

        public List<File> GetOrphanLegacyFiles()
        {
            using var context = UnitOfWork;
            // Except yields distinct hashes, so each orphan hash appears once. A hash counts as
            // linked if it appears in either FileLinks or PreRequisiteLinks.
            var filesWithLinksHash = context.Files.Select(f => f.Hash).ToList();
            var linksHash = context.FileLinks.Select(l => l.Hash)
                .Union(context.PreRequisiteLinks.Select(l => l.Hash)).ToList();
            var orphanFilesHash = filesWithLinksHash.Except(linksHash).ToList();
            return context.Files.Where(file => orphanFilesHash.Contains(file.Hash!)).ToList();
        }

        public List<FileV2> GetOrphanFiles()
        {
            using var context = UnitOfWork;
            // The match is on hash alone. A row in context A is not orphaned if a font link in any
            // context uses its hash, and every row with an orphan hash is returned.
            var filesWithLinksHash = context.FilesV2.Select(f => f.Hash);
            var linksHash = context.FontLinksV2.Select(l => l.FileHash);
            var orphanFilesHash = filesWithLinksHash.Except(linksHash);
            return context.FilesV2.Join(orphanFilesHash, file => file.Hash, orphanFileHash => orphanFileHash,  (file, orphanFileHash) => file).ToList();
        }

        public FilesRepository(IContextFactory contextFactory): base(contextFactory)
        {}

        /// <summary>
        /// Loads the whole legacy table and compares hashes in memory; FilesV2 is not checked.
        /// </summary>
        private static bool Exists(string fileHash, IDbContext context) =>
            context.Files.ToList().Any(repoFile => repoFile.Hash == fileHash);

        private static IEnumerable<File> GetNonexistentLegacyFiles(IReadOnlyCollection<File> allFiles, IDbContext context)
        {
            var registeredFiles = context.Files.ToList();
            var nonexistentFiles = allFiles.Where(f => registeredFiles.All(x => f.Hash != x.Hash)).ToList();
            
            return nonexistentFiles;
        }

        private static IEnumerable<FileV2> GetNonexistentFiles(IReadOnlyCollection<FileV2> allFiles, IDbContext context)
        {
            var registeredFiles = context.FilesV2.ToList();
            // Both hash and context id must match, so a known hash arriving under a new context is
            // still registered.
            var nonexistentFiles = allFiles.Where(f => !registeredFiles.Any(x => f.Hash == x.Hash && f.ContextId == x.ContextId)).ToList();
            
            return nonexistentFiles;
        }
    }
}
