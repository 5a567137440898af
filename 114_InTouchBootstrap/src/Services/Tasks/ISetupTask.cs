/*
 * Named setup step started by Run, reporting start, progress and completion through events.
 */
namespace InTouch.Bootstrap.Services.Tasks
{
    public interface ISetupTask
    {
        string Name { get; }

        event TaskStartedEventHandler TaskStarted;

        event TaskCompleteEventHandler TaskComplete;

        event ProgressEventHandler TaskProgress;

        void Run();
    }
}
