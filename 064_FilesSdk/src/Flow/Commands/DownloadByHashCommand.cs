/*
 * Describes a request to download files identified by hash into a local store. It checks its
 * inputs before storing them and gives each command its own ids and cancellation source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace Files.Sdk.Flow.Commands
{
    public class DownloadByHashCommand : Command
    {
        public IReadOnlyCollection<string> Files { get; }
        public Guid Context { get; }
        public string LocalStorePath { get; }
        public string LocalCacheRootPath { get; }
        public string OperationId { get; }
        public string CommandId { get; }
        public CancellationTokenSource CancellationToken { get; }
        public override bool Trace => true;

        /// <summary>
        /// Defaults the operation id to a new GUID string, so callers who don't track operations
        /// still pass the non-empty check below.
        /// </summary>
        public DownloadByHashCommand(IReadOnlyCollection<string> filesHash, Guid context, string localStorePath, string localCacheRootPath)
            : this(filesHash, context, localStorePath, localCacheRootPath, Guid.NewGuid().ToString())
        {
        }

        public DownloadByHashCommand(IReadOnlyCollection<string> filesHash, Guid context, string localStorePath, string localCacheRootPath, string operationId)
        {
            // A null collection makes Any throw ArgumentNullException, and an empty one is
            // rejected here.
            if (!filesHash.Any())
            {
                throw new ArgumentException("filesHash must have at least one file");
            }
            // Guid.Empty, the default value, is refused as a context.
            if (context == default(Guid))
            {
                throw new ArgumentException("context can't be empty");
            }
            if (string.IsNullOrEmpty(operationId))
            {
                throw new ArgumentException("operationId can't be null or empty");
            }

            LocalStorePath = localStorePath;
            LocalCacheRootPath = localCacheRootPath;
            OperationId = operationId;
            // CommandId is always new, even when several commands share an operation id.
            CommandId = Guid.NewGuid().ToString();
            CancellationToken = new CancellationTokenSource();

            Files = filesHash;
            Context = context;
        }
    }
}
