/*
 * Drives the install page through a download-then-install pipeline of activities and turns runner
 * progress into bound texts and per-mille bars. Start hands the first activity's acquisition task
 * to the acquisition runner. Each successful acquisition hands the next activity's acquisition to
 * that runner and the same activity's execution task to the execution runner. Every completion is
 * recorded in a name-keyed result table under a lock. A failed task cancels the install session's
 * cancellation source and ends the page, as does the last activity's successful execution. Ending
 * publishes the result table to the session and raises GoNextEvent after a short delay on a pool
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using InTouch.Bootstrap.Components.Tasks;
using InTouch.Bootstrap.Services;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Tasks;
using InTouch.Bootstrap.Services.Tasks.Progress;
using InTouch.Bootstrap.Services.Translations;
using Velnonor.Logging;
using InTouch.Bootstrap.Properties;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

public class AcquisitionInstallationViewModel : WizardPage, IWizardAutoNavigationPage
{
    /// <summary>
    /// Guards TasksResult, which the completion callbacks of both runners write to.
    /// </summary>
    private readonly object _tasksResultAccessLock = new object();
    private string _downloadText = null!;
    /// <summary>
    /// Held as a delegate so InstallText runs the translation again on each read; it starts empty
    /// so bindings see no text before the first task reports.
    /// </summary>
    private Func<string> _installTextFunc = () => string.Empty;
    private bool _isInstallIndeterminate;
    private long _totalExecution;
    private int _currentDownload;
    private int _totalDownload;
    private int _currentExecution;

    public override void Start()
    {
        // Only the first acquisition is started here; later ones are chained from the acquisition
        // completion callback. First throws if Activities is empty, and Activities is only filled
        // at the end of the constructor.
        AcquisitionRunner.Next(Activities.First().AcquisitionTask);
    }

    public override bool CanCancel => true;

    public override bool ShowNextButton => false;

    public event EventHandler? GoNextEvent;

    /// <summary>
    /// Set last in the constructor; the runner callbacks read it only when they fire, so they see
    /// the filled list.
    /// </summary>
    public IList<InstallerTaskViewModel> Activities { get; set; } = null!;
    public Translation PhaseText { get; }

    public string DownloadText
    {
        get => _downloadText;
        set
        {
            if (_downloadText == value)
                return;
            _downloadText = value;
            NotifyOfPropertyChange(nameof(DownloadText));
        }
    }

    public int CurrentDownload
    {
        get => _currentDownload;
        set
        {
            if (_currentDownload == value)
                return;
            _currentDownload = value;
            NotifyOfPropertyChange(nameof(CurrentDownload));
        }
    }

    public int TotalDownload
    {
        get => _totalDownload;
        set
        {
            if (_totalDownload == value)
                return;
            _totalDownload = value;
            NotifyOfPropertyChange(nameof(TotalDownload));
        }
    }

    public Func<string> InstallTextFunc
    {
        get => _installTextFunc;
        set
        {
            if (_installTextFunc == value)
                return;
            _installTextFunc = value;
            // Raises the change for InstallText, the bound value computed from the delegate,
            // rather than for this property.
            NotifyOfPropertyChange(nameof(InstallText));
        }
    }

    public string InstallText => _installTextFunc();

    public int CurrentExecution
    {
        get => _currentExecution;
        set
        {
            if (_currentExecution == value)
                return;
            _currentExecution = value;
            NotifyOfPropertyChange(nameof(CurrentExecution));
        }
    }

    public long TotalExecution
    {
        get => _totalExecution;
        set
        {
            if (_totalExecution == value)
                return;
            _totalExecution = value;
            NotifyOfPropertyChange(nameof(TotalExecution));
        }
    }

    public bool IsInstallIndeterminate
    {
        get => _isInstallIndeterminate;
        set
        {
            if (_isInstallIndeterminate == value)
                return;
            _isInstallIndeterminate = value;
            NotifyOfPropertyChange(nameof(IsInstallIndeterminate));
        }
    }

    public Translation HavingIssuesInstalling { get; }
    public Translation PleaseContact { get; }
    public Translation CustomerSupport { get; }

    private IInstallSessionFinalizer InstallSession { get; }
    private AcquisitionRunner AcquisitionRunner { get; }
    private ExecutionRunner ExecutionRunner { get; }
    /// <summary>
    /// Keys are the activity name plus a phase suffix; Dictionary.Add throws on a repeated key, so
    /// keys must stay unique across all recorded results.
    /// </summary>
    private Dictionary<string, (TaskResult, string[]?)> TasksResult { get; }

    public AcquisitionInstallationViewModel(
        string resourceKeyForTitle,
        ITranslationService translator,
        IInstallSessionFinalizer installSession,
        ILogger logger,
        IEnumerable<InstallerActivity> activities)
        : base(translator)
    {
        // Bars range from 0 to 1000 because the runners report progress per mille through
        // GlobalPerMille.
        CurrentDownload = 0;
        CurrentExecution = 0;
        TotalDownload = 1000;
        TotalExecution = 1000;
        TasksResult = new();
        InstallSession = installSession;
        NextText = Translator.GetResource("AcquisitionInstallation_NextText_Cancel");

        PhaseText = Translator.GetResource(resourceKeyForTitle);
        HavingIssuesInstalling = Translator.GetResource("HavingIssuesInstalling");
        PleaseContact = Translator.GetResource("ContactUs");
        CustomerSupport = Translator.GetResource("CustomerSupport");
        NotifyCompletion();

        // Callbacks in order: task started, progress, task completed. Each finds its activity by
        // task instance, and Single throws unless exactly one activity owns that task.
        ExecutionRunner = new ExecutionRunner(
            (task, _) =>
            {
                var model = Activities.Single(m => m.ExecutionTask == task);

                // The install bar stays indeterminate until the first progress report for this
                // task, which clears the flag.
                IsInstallIndeterminate = true;
                InstallTextFunc = () => Translated("Installing") + " " + model.Name + "...";
                CurrentExecution = 0;
                logger.Debug($"[ExecutionRunner] Starting task for {model.Name}");
            },
            (task, args) =>
            {
                var model = Activities.Single(m => m.ExecutionTask == task);

                IsInstallIndeterminate = false;
                CurrentExecution = args.GlobalPerMille;
                InstallTextFunc = () => UpdatedInstallText(model, args);
            },
            (task, args) =>
            {
                var model = Activities.Single(m => m.ExecutionTask == task);

                logger.Debug($"[ExecutionRunner] Completing task for {model.Name} with result {args.Result}");
                AddTaskResult($"{model.Name} - Execution", args.Result, args.ExtraParameters);

                // A failed execution cancels the session only if it is not already cancelled, then
                // ends the page without waiting for the remaining activities.
                if (!args.Result.Succeeded())
                {
                    if (!InstallSession.CancellationSource.IsCanceled)
                    {
                        InstallSession.CancellationSource.Cancel();
                    }
                    SignalTasksFinished();
                    return;
                }
                // Only the last activity's successful execution ends the page; earlier ones just
                // show their completed text and a full bar.
                var isLastExecution = model == Activities.Last();
                InstallTextFunc = () => !isLastExecution ? Translated("CompletedInstalling", model.Name) ?? "" : Translated("Done") + ".";
                CurrentExecution = 1000;
                if (!isLastExecution)
                    return;
                SignalTasksFinished();
            },
            logger
        );

        // Same started, progress, completed order as the execution callbacks, but matched on
        // AcquisitionTask.
        AcquisitionRunner = new AcquisitionRunner(
            (task, _) =>
            {
                // The install line shows a waiting text while a download is running.
                InstallTextFunc = () => $"{Translated("Waiting")}...";
                CurrentDownload = 0;
                var model = Activities.Single(m => m.AcquisitionTask == task);
                logger.Debug($"[AcquisitionRunner] Starting task for {model.Name}");
            },
            (task, args) =>
            {
                var model = Activities.Single(m => m.AcquisitionTask == task);

                IsInstallIndeterminate = false;
                CurrentDownload = args.GlobalPerMille;
                DownloadText = UpdatedDownloadText(args, model);
            },
            (task, args) =>
            {
                var model = Activities.Single(m => m.AcquisitionTask == task);

                logger.Debug($"[AcquisitionRunner] Completing task for {model.Name} with result {args.Result}");
                AddTaskResult($"{model.Name} - Acquisition", args.Result, args.ExtraParameters);

                // A failed acquisition is also recorded under the bare activity name, then cancels
                // and ends the page in the same way as a failed execution.
                if (!args.Result.Succeeded())
                {
                    AddTaskResult($"{model.Name ?? ""}", args.Result, args.ExtraParameters);

                    if (!InstallSession.CancellationSource.IsCanceled)
                    {
                        InstallSession.CancellationSource.Cancel();
                    }
                    SignalTasksFinished();
                    return;
                }
                DownloadText = Resources.Done + ".";
                CurrentDownload = 1000;
                // Chains the next acquisition before handing this activity to the execution
                // runner, so each activity's install is requested only after its own download
                // succeeds, in list order.
                if (model != Activities.Last())
                {
                    var index = Activities.IndexOf(model);
                    AcquisitionRunner.Next(Activities.ElementAt(index + 1).AcquisitionTask);
                }
                ExecutionRunner.Next(model.ExecutionTask);
            },
            logger
        );
        Activities = activities.Select(activity => new InstallerTaskViewModel(activity)).ToList();
    }

    private string Translated(string resourceName)
    {
        return Translator.GetResource(resourceName).Resource;
    }

    private string Translated(string resourceName, params object[] values)
    {
        return Translator.GetFormattedResource(resourceName, values).Resource;
    }


    /// <summary>
    /// Example with TimeInSeconds, Elapsed 125 and ExpectedTotal 3725: the text reads "Installing
    /// X... 2:05 / 1:02:05 (p%)".
    /// </summary>
    private string UpdatedInstallText(InstallerTaskViewModel model, ProgressEventArgs args)
    {
        return args.ProgressType == ProgressType.TimeInSeconds ?
            $"{Translated("Installing")} {model.Name}... {SecondsToReadableTime(args.Elapsed)} / {SecondsToReadableTime(args.ExpectedTotal)} ({args.GlobalPercentage}%)" :
            $"{Translated("Installing")} {model.Name}... ({args.GlobalPercentage}%)";
    }

    /// <summary>
    /// BytesReceived shows megabytes received, NumberOfFiles shows file counts, and any other
    /// progress type shows only the percentage.
    /// </summary>
    private string UpdatedDownloadText(ProgressEventArgs args, InstallerTaskViewModel model)
    {
        switch (args.ProgressType)
        {
            case ProgressType.BytesReceived:
                return
                    $"{DownloadActionText()} {model.Name}... {BytesToReadableMegaBytesWithUnits(args.Elapsed)} / {BytesToReadableMegaBytesWithUnits(args.ExpectedTotal)} ({args.GlobalPercentage}%)";
            case ProgressType.NumberOfFiles:
                return $"{Translated("Extracting")} {model.Name}... {args.Elapsed} / {args.ExpectedTotal} ({args.GlobalPercentage}%)";
            default:
                return $"{Translator.GetResource("Processing").Resource} {model.Name}... ({args.GlobalPercentage}%)";
        }
    }

    private string DownloadActionText()
    {
        return
            Translated("Downloading");
    }

    /// <summary>
    /// Adds are made under one lock because Dictionary does not support concurrent writes from the
    /// two runners' callbacks.
    /// </summary>
    private void AddTaskResult(string name, TaskResult result, string[]? extraParameters)
    {
        lock (_tasksResultAccessLock)
        {
            TasksResult.Add(name, (result, extraParameters));
        }
    }

    /// <summary>
    /// Hands the session the same dictionary instance, not a copy. GoNextEvent is then raised on a
    /// pool thread after 666 ms, so the calling callback returns at once and subscribers receive
    /// the event off the caller's thread.
    /// </summary>
    private void SignalTasksFinished()
    {
        InstallSession.TasksResult = TasksResult;
        ThreadPool.QueueUserWorkItem(_ =>
        {
            Task.Delay(666).Wait();
            GoNextEvent?.Invoke(this, EventArgs.Empty);
        });
    }

    /// <summary>
    /// Below one hour the result is minutes:seconds, otherwise hours:minutes:seconds. Example: 125
    /// gives 2:05; 3725 gives 1 hour and a remainder of 125, so 1:02:05.
    /// </summary>
    private static string SecondsToReadableTime(long totalSeconds)
    {
        if (totalSeconds < 3600)
            return $"{totalSeconds / 60}:{totalSeconds % 60:D2}";

        var hours = totalSeconds / 3600;
        var remainder = totalSeconds - (hours * 60 * 60);
        var minutes = remainder / 60;
        var seconds = remainder % 60;
        return $"{hours}:{minutes:D2}:{seconds:D2}";
    }
    /// <summary>
    /// Uses binary megabytes: 5,242,880 bytes / 1024 / 1024 gives "5.00 MB's".
    /// </summary>
    private static string BytesToReadableMegaBytesWithUnits(long bytes) =>
        ((double)bytes / 1024 / 1024).ToString("0.00") + " MB's";
}
