/*
 * Runs the uninstall in the background and shows its progress. Start resets the bar, then runs one
 * of two strategies on a thread-pool task: an external full uninstaller when its executable is
 * found in the uninstall folder, or otherwise an in-process uninstall. Both report progress
 * messages that set Step and TotalSteps. The integer result is mapped to a finish status stored in
 * the shared uninstall session, after which GoNextEvent is raised. The page starts incomplete,
 * hides Next and cannot be cancelled.
 */
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using InTouch.Uninstall.Lib;
using System;
using System.Diagnostics;
using System.IO;
using InTouch.Bootstrap.Services.Adapters;
using System.Threading.Tasks;
using InTouch.Bootstrap.Configurations;
using System.Text.RegularExpressions;
using Velnonor.Logging;
using InTouch.IPC.Common;
using static InTouch.Bootstrap.Properties.Resources;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

public class UninstallViewModel : WizardPage, IWizardAutoNavigationPage, IReadMessage<UninstallProgressMessage>
{
    #region private fields
    private readonly ILogger _logger;

    private readonly IUninstallSession _uninstallSession;

    private readonly IProcessAdapter _processAdapter;

    private readonly IFileSystemAdapter _fileSystemAdapter;

    private readonly IMessageAggregator _messageAggregator;

    private int _totalSteps;

    private int _step = 0;
    #endregion

    #region public properties
    public event EventHandler? GoNextEvent;

    public override bool ShowNextButton => false;

    public override bool CanCancel => false;

    public int TotalSteps
    {
        get => _totalSteps;
        set
        {
            if (_totalSteps == value)
                return;

            _totalSteps = value;
            NotifyOfPropertyChange(nameof(TotalSteps));
        }
    }

    public int Step
    {
        get => _step;
        set
        {
            if (_step == value)
                return;

            _step = value;
            NotifyOfPropertyChange(nameof(Step));
        }
    }

    public Translation UninstallText { get; }
    public Translation HavingIssuesInstalling { get; }
    public Translation PleaseContact { get; }
    public Translation CustomerSupport { get; }
    #endregion

    #region public methods
    public override void Start()
    {
        ResetProgress();
        // The chosen strategy runs on the thread pool, and ContinueWith is given no explicit
        // scheduler.
        Task.Run(MainStrategyAvailable() ? (Func<int>)UninstallMainStrategy : UninstallSecondaryStrategy)
            .ContinueWith(ProcessUninstallResult);
    }
    #endregion

    #region private methods
    private void ResetProgress()
    {
        // The bar starts at 0 of 1 until the first progress message replaces both values.
        TotalSteps = 1;
        Step = 0;
    }

    private Regex UninstallProgressParseRegex => new("(?<step>\\d*)(?:\\/)(?<total>\\d*)(?: )(?<message>.*)", RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
    #endregion

    #region constructor
    public UninstallViewModel(ITranslationService translator, ILogger logger, IUninstallSession uninstallSession, IProcessAdapter processAdapter, IFileSystemAdapter fileSystemAdapter, IMessageAggregator messageAggregator) : base(translator)
    {
        _logger            = logger;
        _uninstallSession  = uninstallSession;
        _processAdapter    = processAdapter;
        _fileSystemAdapter = fileSystemAdapter;
        _messageAggregator = messageAggregator;

        UninstallText = translator.GetResource(nameof(Uninstallation_HeaderText));
        HavingIssuesInstalling = Translator.GetResource(nameof(HavingIssuesInstalling));
        PleaseContact = Translator.GetResource(nameof(ContactUs));
        CustomerSupport = Translator.GetResource(nameof(CustomerSupport));

        // Clears the page's completion state at construction.
        ResetCompletion();
    }
    #endregion

    private static bool MainStrategyAvailable()
    {
        return File.Exists(Path.Combine(Configurations.Conventions.InTouchUninstallFolder, "InTouch.FullUninstallerApp.exe"));
    }

    /// <summary>
    /// Uninstalls InTouch using the `Full Uninstaller`.
    /// </summary>
    private int UninstallMainStrategy()
    {
        // Subscribing before the uninstaller starts lets its progress messages published under
        // Broadcast.HostName reach Read from the first step. Wait blocks this pool thread until
        // the subscription is made.
        _messageAggregator.SubscribeAsync(this, Broadcast.HostName, nameof(UninstallProgressMessage)).Wait();

        var staged  = new DirectoryInfo(Configurations.Conventions.InTouchUninstallFolder);
        // A fresh GUID-named temp folder receives a copy of the uninstall folder, and the
        // uninstaller runs from that copy rather than from the staged folder.
        var temp    = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(temp);

        var tempStaged   = Path.Combine(temp, staged.Name);
        if (!Directory.Exists(tempStaged))
        {
            Directory.CreateDirectory(tempStaged);
        }

        _fileSystemAdapter.CopyDirectory(staged.FullName, tempStaged);

        var executable = new FileInfo(Path.Combine(tempStaged, "InTouch.FullUninstallerApp.exe"));

        var uninstaller = _processAdapter.CreateAndStartProcess(
            new ProcessStartInfo
            {
                Arguments = "--quiet",
                CreateNoWindow = true,
                FileName = executable.FullName,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                RedirectStandardOutput = false
            });

        // Blocks until the uninstaller exits; only then is the subscription dropped and the temp
        // copy deleted along with its contents.
        uninstaller.WaitForExit();

        _messageAggregator.UnsubscribeAsync(this).Wait();

        Directory.Delete(temp, true);

        // The exit code is returned after the deletion; if the delete throws, the task faults and
        // the outcome becomes UnexpectedFailure.
        return uninstaller.ExitCode;
    }

    /// <summary>
    /// Uninstalls InTouch using the `Secondary Uninstaller`.
    /// </summary>
    private int UninstallSecondaryStrategy()
    {
        // The executor's enum result is cast to int so both strategies share the mapping in
        // ProcessUninstallResult.
        return (int)UninstallExecutor.Uninstall(UninstallProgressReporter);
    }

    private void ProcessUninstallResult(Task<int> resultTask)
    {
        if (resultTask.IsFaulted)
        {
            _logger.Debug($"Unexpected failure during uninstall: {resultTask.Exception}");
            _uninstallSession.UninstallStatus = UninstallFinishStatus.UnexpectedFailure;
        }
        else
        {
            // An integer is mapped only when it is a defined UninstallFinishStatus value; any
            // other number, such as an exit code the enum lacks, becomes UnknownResult.
            _uninstallSession.UninstallStatus = Enum.IsDefined(typeof(UninstallFinishStatus), resultTask.Result)
                ? (UninstallFinishStatus)resultTask.Result
                : UninstallFinishStatus.UnknownResult;
        }

        // Raised whether the uninstall succeeded or not, after the session status is set.
        GoNextEvent?.Invoke(this, EventArgs.Empty);
    }

    internal void UninstallProgressReporter(UninstallProgressMessage message)
    {
        // We receive messages as if they work like a state machine instead of a simple progress bar.
        // So we reset the progress bar when we start a new phase and count the known steps up.
        TotalSteps = message.Total;
        Step       = message.CompletedStep;

        var logLine = $"{message.CompletedStep}/{message.Total} {message}";
        // Failed steps are logged as errors, successful ones at debug level.
        if (message.Success)
        {
            _logger.Debug(logLine);
        }
        else
        {
            _logger.Error(logLine);
        }
    }

    public void Read(UninstallProgressMessage message)
    {
        // Messages delivered by the aggregator take the same path as the in-process callback.
        UninstallProgressReporter(message);
    }
}
