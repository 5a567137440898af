/*
 * Stream marked Public that publishes OperationProgress events, each giving an operation id, its
 * progress value and the hashes of the files it covers; the stream type is internal while the
 * event type is public.
 */
using System.Collections.Generic;
using Flow.Reactive.Streams.Ephemeral;

namespace Files.Sdk.Flow.Streams
{
    internal class OperationProgressStream : EventsStream<OperationProgress>
    {
        public override bool Public => true;
    }


    public class OperationProgress : StreamData
    {
        public string OperationId { get; }
        public double Progress { get; }
        public IReadOnlyCollection<string> FilesHash { get; }
        public OperationProgress(string operationId, double progress, IReadOnlyCollection<string> filesHash)
        {
            OperationId = operationId;
            Progress = progress;
            FilesHash = filesHash;
        }
    }
}
