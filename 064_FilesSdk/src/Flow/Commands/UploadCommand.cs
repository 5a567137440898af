/*
 * Describes an upload of a set of local files into a GUID context. It holds an operation id, a
 * per-command id and a cancellation source that UploadHandler passes on to every queued file.
 */
using System;
using System.Threading;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Files.Sdk.Domain;
using System.Collections.Generic;

namespace Files.Sdk.Flow.Commands
{
    public class UploadCommand : Command
    {
        public IReadOnlyCollection<UploadFile> Files { get; }
        public Guid Context { get; }
        public string OperationId { get; }
        public string CommandId { get; }
        public CancellationTokenSource CancellationTokenSource { get; }
        public override bool Trace => true;

        /// <summary>
        /// Uses a new GUID string as the operation id when none is given, and no arguments are
        /// validated.
        /// </summary>
        public UploadCommand(IReadOnlyCollection<UploadFile> files, Guid context)
            :this(files, context, Guid.NewGuid().ToString())
        {
        }

        public UploadCommand(IReadOnlyCollection<UploadFile> files, Guid context, string operationId)
        {
            OperationId = operationId;
            CommandId = Guid.NewGuid().ToString();
            Files = files;
            Context = context;
            CancellationTokenSource = new CancellationTokenSource();
        }
    }
}
