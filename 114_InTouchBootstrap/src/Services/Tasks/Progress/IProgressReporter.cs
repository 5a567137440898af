/*
 * Progress reporter with separate calls to begin and to end reporting.
 */
namespace InTouch.Bootstrap.Services.Tasks.Progress
{
    internal interface IProgressReporter
    {
        void StartProgress();
        void EndProgress();
    }
}
