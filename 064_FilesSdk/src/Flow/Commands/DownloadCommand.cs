/*
 * Describes a request to download files by relative path within a string context. Unlike the
 * hash-based command, it stores its arguments without any checks.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Files.Sdk.Domain;

namespace Files.Sdk.Flow.Commands
{
    public class DownloadCommand : Command
    {
        public IReadOnlyCollection<string> FilesRelativePath { get; }
        public string Context { get; }
        public string LocalStorePath { get; }
        public string LocalCacheRootPath { get; }
        public string OperationId { get; }
        public string CommandId { get; }
        public CancellationTokenSource CancellationToken { get; }
        public override bool Trace => true;

        /// <summary>
        /// Generates a GUID string as the operation id when the caller gives none.
        /// </summary>
        public DownloadCommand(IReadOnlyCollection<string> filesRelativePath, string context, string localStorePath, string localCacheRootPath)
            : this(filesRelativePath, context, localStorePath, localCacheRootPath, Guid.NewGuid().ToString())
        {
        }

        public DownloadCommand(IReadOnlyCollection<string> filesRelativePath, string context, string localStorePath, string localCacheRootPath, string operationId)
        {
            LocalStorePath = localStorePath;
            LocalCacheRootPath = localCacheRootPath;
            // A null or empty operation id passed to the longer constructor is kept as given.
            OperationId = operationId;
            CommandId = Guid.NewGuid().ToString();
            // Each command owns a new token source rather than sharing one.
            CancellationToken = new CancellationTokenSource();

            FilesRelativePath = filesRelativePath;
            Context = context;
        }
    }
}
