/*
 * Uploads each file that newly appears in UploadsQueue and then registers it with the files API.
 * Each upload runs through a client made for the file's context, and its outcome is published as a
 * FileFinished. An error in one file's upload or registration does not end the stream; it becomes
 * a FileFinishedResult carrying an Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Files.Sdk.Services;
using Files.Api.Sdk;
using Files.Api.Contracts.V1.Files.Commands.CreateFile;
using Flow.Reactive.Services;
using Flow.Rx.Extensions.Schedulers;
using static Flow.Reactive.Services.NanoExtensions;

namespace Files.Sdk.Flow.Nanos
{
    internal class Uploader: QueryNano<UploadsQueue>
    {
        private readonly IUploadClientFactory _uploadClientFactory;
        private readonly ISchedulerProvider _schedulerProvider;
        private readonly IFilesSdkClient _filesClient;

        public Uploader(IUploadClientFactory uploadClientFactory, ISchedulerProvider schedulerProvider, IFilesSdkClient filesClient)
        {
            _uploadClientFactory = uploadClientFactory;
            _schedulerProvider = schedulerProvider;
            _filesClient = filesClient;
        }

        public override IObservable<Unit> Connect()
        {
            // Each emission carries the queue's files twice: one copy is compared against the next
            // emission, and the other lists the files to start. Scan has no seed, so the first
            // list passes through whole. After that, only files whose hash was absent last time
            // are kept, so previous [A, B] and current [B, C] start only C.
            return
                Query
                    .Select(uploads => (filesToUpload: uploads.Files.ToList(), results: uploads.Files.ToList()))
                    .Scan((previous, current) =>
                        (
                            current.filesToUpload,
                            current.filesToUpload.Where(c=>previous.filesToUpload.All(p=>p.Hash!=c.Hash)).ToList()
                        )
                    )
                    .SelectMany(filesToUpload  => filesToUpload.results)
                    .Select(fileToUpload =>
                        Observable.Return(_uploadClientFactory.Create(fileToUpload.Context))
                            .Select(uploadClient => uploadClient.Upload(fileToUpload, fileToUpload.CancellationToken.Token))
                            .Merge()
                            .Select(_ => RegisterUploadedFile(fileToUpload))
                            .Merge()
                            .ObserveOn(_schedulerProvider.ThreadPool)
                            .Select(_ => (result: new FileFinishedResult(null), file: fileToUpload))
                            .Catch((Exception e) => Observable.Return(
                                (result: new FileFinishedResult(new Error(e.Message, nameof(Uploader), FailureType.Upload, e)), file: fileToUpload)))
                    )
                    .Merge()
                    .Notify(this, uploadResult => new FileFinished(uploadResult.file, uploadResult.result));
        }

        /// <summary>
        /// Registers an uploaded file's metadata under its context, using the file's cancellation
        /// token.
        /// </summary>
        private IObservable<Unit> RegisterUploadedFile(UploadQueueFile file)
        {
            return _filesClient.FilesContext.CreateFileAsync(file.Context, new CreateFileCommandApi
                {
                    Hash = file.Hash,
                    SizeInBytes = file.Size,
                    RelativePath = file.RelativePath,
                    Name = file.Name,
                    Extension = file.Extension,
                    Version = file.Version
                }, file.CancellationToken.Token)
                .ToObservable()
                .Select(response =>
                {
                    // A 409 Conflict is treated as success, so a conflicting registration still
                    // counts as finished.
                    if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Conflict)
                        return Unit.Default;

                    // Any other status throws, preferring the response's inner exception and
                    // otherwise building a message with the Refit API content. The Catch in
                    // Connect turns this into a failed FileFinishedResult.
                    throw response.Error.InnerException ?? new Exception($"Failed to register file {file.Hash} on context {file.Context} during upload. \n {(response.Error as Refit.ApiException)?.Content}");
                });
        }
    }
}
