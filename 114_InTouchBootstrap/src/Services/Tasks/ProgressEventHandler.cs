/*
 * Callback signature for task progress, receiving the sender and ProgressEventArgs.
 */
using InTouch.Bootstrap.Services.Tasks.Progress;

namespace InTouch.Bootstrap.Services.Tasks
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
