using System;
using System.Threading;

namespace Files.Sdk.Domain
{
    /// <summary>
    /// A file already held locally: it is copied from the cache into the store when the store has
    /// no valid copy.
    /// </summary>
    public class CacheQueueFile : QueueFile
    {
        public string StoreFullPath { get; }
        public string CacheFullPath { get; }

        public CacheQueueFile(string hash, long size, string operationId, string storeFullPath, Guid context,
            string cacheFullPath, CancellationTokenSource cancellationToken)
            : base(hash, null, null, size, operationId, context, FileQueueDirection.Cache, cancellationToken)
        {
            StoreFullPath = storeFullPath;
            CacheFullPath = cacheFullPath;
        }
    }
}
