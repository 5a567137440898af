namespace InTouch.TaskScheduling;

/// <summary>
/// Explicit values keep the numbers fixed if members are reordered.
/// </summary>
public enum TaskSchedulerResult
{
    Success = 0,
    NotAdmin = 1,
    Failure = 2,

    // The task was not run as the built-in admin in time.
    TaskNotExecuted = NotAdmin
}
