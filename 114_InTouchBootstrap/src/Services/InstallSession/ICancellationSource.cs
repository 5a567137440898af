/*
 * Cancellation signal made of a Cancel request, an IsCanceled state and a Cancelled event for
 * subscribers.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public interface ICancellationSource
    {
        void Cancel();

        bool IsCanceled { get; }

        event EventHandler Cancelled;
    }
}
