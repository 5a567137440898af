/*
 * Lists an operation's service-side states; Requesting is the zero value, so an unset status reads
 * as Requesting.
 */
namespace InTouch.App.Flow.Operations.Streams;

public enum ServiceSideOperationStatus
{
    Requesting,

    Started,
    OnGoing,
    Finished,
    Failed,
    Queued
}
