/*
 * Persisted stream of a table that maps file hashes to the queued entries for each hash, and picks
 * the next batch of files to transfer in one direction. A batch keeps the still-queued files of
 * the current batch, then adds one entry for each other hash until a size threshold or a file
 * count is reached. The threshold is compared with the sum of each file's Size.
 */
using System.Collections.Generic;
using System.Linq;
using Files.Sdk.Domain;
using Flow.Reactive.Streams.Persisted;
using Flow.Reactive.Streams.Persisted.Table;

namespace Files.Sdk.Flow.Streams.Internal
{
    internal class FilesQueueStream : PersistedStream<FilesQueue>
    {
        public override FilesQueue InitialState => new FilesQueue();

    }

    internal class FilesQueue : TablePersistedData<string, ICollection<QueueFile>>
    {
        internal List<QueueFile> SelectNextFilesBatchWithThresholdMb(IReadOnlyCollection<QueueFile> currentFilesBatch, FileQueueDirection direction, long filesThresholdMb, int maxNumberFiles)
        {
            // Only hashes with at least one entry in the requested direction whose token is not
            // cancelled count as queued, so an empty table gives an empty batch.
            var filesKeys = GetAllKeys().Where(key => GetData(key).Any(f => f.Direction == direction && !f.CancellationToken.IsCancellationRequested)).ToList();
      
            var totalFileSelected = currentFilesBatch.Where(d => filesKeys.Contains(d.Hash)).ToList();
            var totalSizeAux = totalFileSelected.Sum(f => f.Size);
            // When the kept files already meet either limit, nothing new is added, so a kept batch
            // can hold more than maxNumberFiles, and a maxNumberFiles of zero or less returns at
            // once.
            if (totalSizeAux >= filesThresholdMb || totalFileSelected.Count() >= maxNumberFiles)
            {
                return totalFileSelected;
            }
            
            var sizeLeft = filesThresholdMb - totalSizeAux;
            // Takes the first entry of each key that matches the direction.
            // The file that crosses the threshold is still added, so a batch can exceed it:
            // threshold 10, files 6 and 7 give 13.
            foreach (var file in filesKeys.Except(currentFilesBatch.Select(f => f.Hash)).ToList().Select(key => GetData(key).First(f => f.Direction == direction && !f.CancellationToken.IsCancellationRequested)))
            {
                totalFileSelected.Add(file);
                sizeLeft -= file.Size;
                if (sizeLeft <= 0) break;
                // The count check follows the add, so a batch that started below the limit stops
                // exactly at it: with a max of 3 and one kept file, at most two are added.
                if (totalFileSelected.Count >= maxNumberFiles) break;
            }
            
            return totalFileSelected;
        }
    }
}
