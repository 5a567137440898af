/*
 * Declares the progress tick contract: trackers raise TickReceived through OnTick, and trackable
 * objects expose their tracker through ProgressTracker.
 */
namespace PointsLib.Async
{
    //Delegates
    public delegate void TickReceivedEventHandler(object sender, TickEventArgs e);

    //Interfaces

    public interface INotifyProgressTick
    {
        event TickReceivedEventHandler TickReceived;
        void OnTick(TickEventArgs e);
    }

    public interface IProgressTrackable
    {
        INotifyProgressTick ProgressTracker { get; }
    }
}
