/*
 * Tracks the progress of one installer activity for display. The constructor copies the activity's
 * localized-name delegate and its tasks, then subscribes to the start and complete events of the
 * optional acquisition task and of the execution task. Each handler unsubscribes itself on its
 * first call and moves Status forward. A task with a download goes Acquiring, PendingExecuting,
 * Executing, Done, while one without a download goes only Executing, Done. Every Status change
 * notifies the view.
 */
using System;
using InTouch.Bootstrap.Services;
using InTouch.Bootstrap.Services.Tasks;
using InTouch.Bootstrap.WPF;

namespace InTouch.Bootstrap.Components.Tasks;

public class InstallerTaskViewModel : PropertyChangedBase
{
    private TaskStatus _status;

    /// <summary>
    /// The default yields an empty name, but the constructor replaces it with the activity's
    /// delegate.
    /// </summary>
    private Func<string> _getNameLocalized = () => string.Empty;

    public InstallerTaskViewModel(InstallerActivity activity)
    {
        GetNameLocalized = activity.GetNameLocalized;
        ExecutionTask    = activity.ExecutionTask;
        AcquisitionTask  = activity.AcquisitionTask;

        if (AcquisitionTask != null)
        {
            AcquisitionTask.TaskStarted += OnDownloadTaskStarted;
            AcquisitionTask.TaskComplete += OnDownloadTaskComplete;
        }
        
        ExecutionTask.TaskStarted += OnInstallTaskStarted;
        ExecutionTask.TaskComplete += OnInstallTaskComplete;
    }

    public Func<string> GetNameLocalized
    {
        get => _getNameLocalized;
        set
        {
            // Delegates compare by target and method, so assigning the same delegate again raises
            // no Name change.
            if (value == _getNameLocalized)
            {
                return;
            }

            _getNameLocalized = value;
            NotifyOfPropertyChange(nameof(Name));
        }
    }

    /// <summary>
    /// Calls the delegate on every read rather than caching, so each Name change notification
    /// yields a freshly computed string.
    /// </summary>
    public string Name => GetNameLocalized();

    public TaskStatus Status
    {
        get => _status;
        set
        {
            if (value == _status)
                return;
            _status = value;
            NotifyOfPropertyChange();
        }
    }

    public IAcquisitionTask? AcquisitionTask { get; }

    public IExecutionTask ExecutionTask { get; }

    private void OnDownloadTaskComplete(object sender, TaskCompleteEventArgs e)
    {
        AcquisitionTask!.TaskComplete -= OnDownloadTaskComplete;
        Status = TaskStatus.PendingExecuting;
    }

    private void OnInstallTaskComplete(object sender, TaskCompleteEventArgs e)
    {
        ExecutionTask.TaskComplete -= OnInstallTaskComplete;
        Status = TaskStatus.Done;
    }

    private void OnInstallTaskStarted(object sender, TaskStartedEventArgs e)
    {
        ExecutionTask.TaskStarted -= OnInstallTaskStarted;
        Status = TaskStatus.Executing;
    }

    private void OnDownloadTaskStarted(object sender, TaskStartedEventArgs e)
    {
        AcquisitionTask!.TaskStarted -= OnDownloadTaskStarted;
        Status = TaskStatus.Acquiring;
    }
}
