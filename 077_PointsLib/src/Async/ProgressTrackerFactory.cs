/*
 * Hands out new trackers through the INotifyProgressTick interface, keeping the concrete class
 * internal.
 */
namespace PointsLib.Async
{
    public static class ProgressTrackerFactory
    {
        public static INotifyProgressTick CreateTracker()
        {
            return new ProgressTracker();
        }
    }
}
