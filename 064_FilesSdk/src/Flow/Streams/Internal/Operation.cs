/*
 * Tracks one running operation: its status, its cancellation source, the expected size of each
 * file keyed by hash and the sizes finished so far, from which a whole-number percentage of
 * progress is derived.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Files.Sdk.Domain;

namespace Files.Sdk.Flow.Streams.Internal
{
    internal class Operation
    {
        public OperationStatus Status { get; internal set; }
        public CancellationTokenSource CancellationTokenSource { get; }
        internal ConcurrentDictionary<string, long> FilesSizeByHash { get; }

        public Operation(CancellationTokenSource cancellationTokenSource, System.Collections.Generic.Dictionary<string, long> filesSizeByHash)
        {
            CancellationTokenSource = cancellationTokenSource;
            // The sizes are copied into a concurrent dictionary, so later changes to the caller's
            // dictionary do not affect this one.
            FilesSizeByHash = new ConcurrentDictionary<string, long>(filesSizeByHash);
        }

        private long TotalFilesSize => FilesSizeByHash.Values.ToList().Sum(f => f);

        public QueueFile? FailedFile { get; set; }
        public Error? FileError { get; set; }
        public ConcurrentDictionary<string, long> FinishedFilesSizeByHash { get; } = new();

        private long TotalFinishedFilesSize => FinishedFilesSizeByHash.Values.ToList().Sum(size => size);

        /// <summary>
        /// Floor keeps whole percents only: 30 of 120 bytes finished gives 25, and 119 of 120 gives
        /// 99. When the total is 0, the double division does not throw and yields NaN.
        /// </summary>
        public double Progress => Math.Round(Math.Floor(TotalFinishedFilesSize / (double) TotalFilesSize * 100), 2);
    }
}
