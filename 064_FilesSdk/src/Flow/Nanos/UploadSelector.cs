/*
 * Picks the next batch of files to upload from FilesQueue, given what UploadsQueue holds now, and
 * replaces UploadsQueue's file list with that batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Files.Sdk.Flow.Streams.Internal;
using Files.Sdk.Domain;
using Flow.Reactive.Services;
using static Flow.Reactive.Services.NanoExtensions;

namespace Files.Sdk.Flow.Nanos
{
    internal class
        UploadSelector : QueryNano<FilesQueue>
    {
        /// <summary>
        /// 52428800 is 50 × 1024 × 1024 bytes, and it and the 50-file count are the limits handed
        /// to the batch selection.
        /// </summary>
        private readonly long _uploadThresholdBytes = 52428800;
        private readonly int _uploadMaxNumberFiles = 50;

        public override IObservable<Unit> Connect()
        {
            return QueryWithQuery<UploadsQueue>()
                .Select(payload => payload.Item1
                    .SelectNextFilesBatchWithThresholdMb(payload.Item2.Files.ToList(), FileQueueDirection.Upload, _uploadThresholdBytes, _uploadMaxNumberFiles))
                .Update<IReadOnlyCollection<QueueFile>, UploadsQueue>(this, (uploads, uploadsQueue) => uploadsQueue.Files = uploads.Cast<UploadQueueFile>().ToList());
        }
    }
}
