/*
 * Ephemeral stream of FileFinished events, each pairing a QueueFile with its outcome; an outcome
 * with no Error is a success, and one whose Error has FailureType.Canceled is a cancellation, so a
 * canceled outcome is never also a success.
 */
using Files.Sdk.Domain;
using Flow.Reactive.Streams.Ephemeral;

namespace Files.Sdk.Flow.Streams.Internal
{
    internal class FinishedStream : EventsStream<FileFinished> { }

    internal class FileFinished : StreamData
    {
        public QueueFile QueueFile { get; }
        public FileFinishedResult Result { get; }
        public FileFinished(QueueFile queueFile, FileFinishedResult result)
        {
            QueueFile = queueFile;
            Result = result;
        }
    }

    public class FileFinishedResult
    {
        public bool IsCanceled => Error?.Failure == FailureType.Canceled;
        public bool IsSuccess => Error == null;
        public Error Error { get; }
        public FileFinishedResult(Error error = null)
        {
            Error = error;
        }
    } 
}
