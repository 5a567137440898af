using System;
using System.Threading;

namespace Files.Sdk.Domain
{
    /// <summary>
    /// A local file to put into the context's storage and register with the Files API.
    /// </summary>
    public class UploadQueueFile : QueueFile
    {
        public string Extension { get; }
        public string Version { get; }
        public string LocalFileFullPath { get; }

        public UploadQueueFile(string hash, string name, string relativePath, long size, string extension, string version,
            string operationId, Guid context, string localFileFullPath, CancellationTokenSource cancellationToken)
            : base(hash, name, relativePath, size, operationId, context, FileQueueDirection.Upload, cancellationToken)
        {
            Extension = extension;
            Version = version;
            LocalFileFullPath = localFileFullPath;
        }
    }
}
