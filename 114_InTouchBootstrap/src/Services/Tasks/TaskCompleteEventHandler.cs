/*
 * Callback signature for task completion, receiving the sender and TaskCompleteEventArgs.
 */
namespace InTouch.Bootstrap.Services.Tasks;

public delegate void TaskCompleteEventHandler(object sender, TaskCompleteEventArgs e);
