/*
 * Sends an upload command through the flow and waits for that operation's result, filtered by
 * OperationId. It logs progress and failures for the operation in the meantime. A Success
 * terminated event counts as success, and the listed failure types count as an early failure. On
 * failure it throws UploadFailedException. When the wait is cancelled, it sends a CancelCommand
 * for the operation and rethrows.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Flow.Rx.Extensions;
using Flow.Reactive;
using Flow.Reactive.Error;
using Flow.Reactive.Middleware.Logging;
using Files.Sdk.Flow.Commands;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Public;
using Microsoft.Extensions.Logging;

namespace Files.Sdk.Services
{
    class FilesSdkUploader : IFilesSdkUploader
    {
        private readonly IFlow _flow;
        private readonly ILogger<FilesSdkUploader> _logger;

        public FilesSdkUploader(IFlow flow, ILogger<FilesSdkUploader> logger)
        {
            _flow = flow;
            _logger = logger;
        }

        public async Task UploadAsync(UploadCommand uploadCommand, CancellationToken cancellationToken)
        {
            // Everything added here is disposed when the method returns or throws, which ends the
            // logging subscriptions.
            using var disposables = new CompositeDisposable();

            // Progress is logged at debug level with the hashes of the files listed in each event.
            _flow.Listen<OperationProgress>()
                .Where(p => p.OperationId == uploadCommand.OperationId)
                .Subscribe(p => _logger.LogDebug($"Upload Operation '{p.OperationId}' progress '{p.Progress}' files '{String.Join(",", p.FilesHash)}'"))
                .AddToDisposables(disposables);

            _flow.Listen<OperationFailure>()
                .Where(p => p.OperationId == uploadCommand.OperationId)
                .Subscribe(p => _logger.LogError($"Upload Operation '{p.OperationId}' failed due to '{p.Failure}' on '{p.Context}: {p.Message}'"))
                .AddToDisposables(disposables);

            // These failure types end the wait early with false. Other failures are
            // logged but still wait for OperationTerminated.
            var failure = _flow.Listen<OperationFailure>()
                .Where(p => p.OperationId == uploadCommand.OperationId && (p.Failure == FailureType.OperationAlreadyExists || p.Failure == FailureType.UnableToLoadFileDetails || p.Failure == FailureType.FileNotFound))
                .Select(_ => false)
                .AddToDisposables(disposables);

            // Only a terminated event with Success status maps to true. Any other status gives
            // false, which leads to the throw below.
            var operationResult = _flow.Listen<OperationTerminated>()
                .Where(op => op.OperationId == uploadCommand.OperationId)
                .Do(op => _logger.LogDebug($"Upload Operation Terminated {op.OperationId}: {op.Status}"))
                .Select(op => op.Status == TerminatedStatus.Success)
                .AddToDisposables(disposables);

            _logger.LogDebug($"Waiting for Upload Operation result {uploadCommand.OperationId}");
            // Take(1) ends the wait at whichever result comes first: the terminated event or an
            // early failure. Unlike the download wait, FileNotFound is also among the early
            // failures here.
            var operationList = Observable.Merge(operationResult, failure).Take(1);

            try
            {
                // ForkJoin waits until the send completes and the result arrives. The send's own
                // value is ignored. The result is listened to first, so a failure reported while
                // the command is sent is not missed.
                var uploadSent = await (operationList.ForkJoin(
                    _flow.Send(uploadCommand), 
                    (result, _) => result)).ToTask(cancellationToken);

                if (!uploadSent)
                    throw new UploadFailedException($"Failed to upload files, operation id: {uploadCommand.OperationId} result: {operationResult}");
            }
            catch (TaskCanceledException e)
            {
                // The CancelCommand carries the same OperationId so the flow can stop this upload.
                // The send is awaited before rethrowing, so the caller still sees the
                // cancellation.
                var cancelTask = _flow.Send(new CancelCommand(uploadCommand.OperationId));
                await cancelTask;

                throw;
            }
        }
    }
}
