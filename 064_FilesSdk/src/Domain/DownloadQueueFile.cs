using System;
using System.Threading;

namespace Files.Sdk.Domain
{
    /// <summary>
    /// A file to fetch from the CDN into the local store, as the Files API describes it.
    /// </summary>
    public class DownloadQueueFile : QueueFile
    {
        public string StoreFullPath { get; }
        public string CacheFullPath { get; }

        public DownloadQueueFile(string hash, string name, string relativePath, long size, string operationId,
            string storeFullPath, Guid context, string cacheFullPath, CancellationTokenSource cancellationToken)
            : base(hash, name, relativePath, size, operationId, context, FileQueueDirection.Download, cancellationToken)
        {
            StoreFullPath = storeFullPath;
            CacheFullPath = cacheFullPath;
        }
    }
}
