using System;
using System.Linq;
using System.Threading;

namespace Files.Sdk.Domain
{
    /// <summary>
    /// One file of an operation waiting in the files queue, in one direction. Files with the same
    /// hash share one queue key, whichever operation they belong to.
    /// </summary>
    public abstract class QueueFile
    {
        public string Hash { get; }
        public string Name { get; }
        public string RelativePath { get; }
        public long Size { get; }
        public string OperationId { get; }
        public Guid Context { get; }
        public FileQueueDirection Direction { get; }
        public CancellationTokenSource CancellationToken { get; }

        protected QueueFile(string hash, string name, string relativePath, long size, string operationId, Guid context,
            FileQueueDirection direction, CancellationTokenSource cancellationToken)
        {
            Hash = hash;
            Name = name;
            RelativePath = relativePath;
            Size = size;
            OperationId = operationId;
            Context = context;
            Direction = direction;
            CancellationToken = cancellationToken;
        }

        /// <summary>
        /// The file's key in the storage and on the CDN: base path, relative path and name joined
        /// by '/', empty parts left out.
        /// </summary>
        public string GetStorageFullPath(string basePath)
        {
            return string.Join("/", new[] { basePath, RelativePath, Name }
                .Where(part => !string.IsNullOrEmpty(part))
                .Select(part => part.Trim('/')));
        }
    }
}
