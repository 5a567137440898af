/*
 * Callback signature for task start, receiving the sender and TaskStartedEventArgs.
 */
namespace InTouch.Bootstrap.Services.Tasks;

public delegate void TaskStartedEventHandler(object sender, TaskStartedEventArgs e);
