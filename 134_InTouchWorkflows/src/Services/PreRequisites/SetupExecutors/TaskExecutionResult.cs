namespace InTouch.Workflows.Services.PreRequisites.SetupExecutors;

/// <summary>
/// This is an internal File Manager class to track task execution results.
/// It allows us to track each executed task's task scheduler result, if known and
/// also the results of the application or batch files.
/// </summary>
public class TaskExecutionResult
{
    /// <summary>
    /// Scheduler event ids for the task as a whole; the arrays below list the ids that end a task
    /// or action.
    /// </summary>
    internal const int TASK_STARTED_ID = 100;
    internal const int TASK_START_FAILED_ID = 101;
    internal const int TASK_COMPLETED_ID = 102;
    internal const int TASK_ACTION_START_FAILED_ID = 103;
    internal const int TASK_TIMEDOUT_ID = 329;

    internal const int ACTION_STARTED_ID = 200;
    internal const int ACTION_COMPLETED_ID = 201;
    internal const int ACTION_FAILED_TO_START_ID = 203;
    internal static int[] TASK_COMPLETION_IDS = [TASK_START_FAILED_ID, TASK_COMPLETED_ID, TASK_ACTION_START_FAILED_ID, TASK_TIMEDOUT_ID];
    internal static int[] ACTION_COMPLETION_IDS = [ACTION_FAILED_TO_START_ID, ACTION_COMPLETED_ID];
    /// <summary>
    /// Sentinel with every field set to -1, used when no real result exists.
    /// </summary>
    internal static readonly TaskExecutionResult FailedExecution = new() { TaskResultID = -1, ActionResultId = -1, ActionResultCode = -1 };

    public int TaskResultID { get; set; }
    public int ActionResultId { get; set; }
    public int ActionResultCode { get; set; }
}
