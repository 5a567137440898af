/*
 * Lists an operation's app-side states; Unknown is the zero value, so an unset status reads as
 * Unknown.
 */
namespace InTouch.App.Flow.Operations.Streams;

public enum AppSideOperationStatus
{
    Unknown,

    Started,
    Finished
}
