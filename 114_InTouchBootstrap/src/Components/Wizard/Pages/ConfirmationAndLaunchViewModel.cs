/*
 * Final wizard page. It turns the install session's finish status, or a failed operation reported
 * over the message aggregator, into a result icon, a translated message and a set of follow-up
 * options: reboot, launch the app, auto-updates and support data collection. The constructor
 * subscribes this page for OperationCompleted messages, and Read stores each one. When the page is
 * shown, Start checks those messages before it falls back to a switch over the finish status.
 * GoNext acts on what the user left checked and then shuts the application down. Restart clears
 * the collected state and the temp folder, and PayloadAppResult maps each payload app's task
 * result to an icon and a tooltip.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using Velnonor.Logging;
using InTouch.Bootstrap.Configurations;
using InTouch.Bootstrap.Services;
using InTouch.Bootstrap.Services.Clients;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;
using InTouch.Bootstrap.Services.Win32Registry;
using InTouch.Bootstrap.WPF;
using InTouch.DataServicesClient.DTOs;
using InTouch.DTO;
using InTouch.IPC;
using InTouch.IPC.Common;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.IPC.Publisher;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

/// <summary>
/// Also acts as a message reader, so operation results published after construction are gathered
/// here.
/// </summary>
public class ConfirmationAndLaunchViewModel : WizardPage, IReadMessage<OperationCompleted>
{
    readonly ITranslationService _translator;
    readonly ILogger _logger;
    readonly Stopwatch _sw;
    readonly IInTouchClient _inTouchClient;
    readonly ISymbolicLink _symbolicLink;
    readonly IServiceManager _serviceManager;
    readonly IProcessManager _processManager;
    readonly IRebootManager _rebootManager;
    readonly IPromptsService _promptsService;
    readonly ISetupErrorMessageFactory _setupErrorMessageFactory;
    readonly IInstallSession _installSession;
    /// <summary>
    /// Read fills this list, Start and HasOperationError read it, and ResetData clears it. A
    /// failing entry takes precedence over the finish status when Start picks a message.
    /// </summary>
    readonly IList<OperationCompleted> _operationsCompletedResult = new List<OperationCompleted>();
    SetupFinishStatus _finishStatus;
    bool _rebootAutomatically;
    bool _isRebootAutomaticallyAvailable;
    bool _launchInTouch;
    bool _enableAutoUpdatesSetting;
    bool _isLaunchInTouchAvailable;
    bool _isEnableAutoUpdatesSettingAvailable;
    bool _isOpenLogAvailable;
    /// <summary>
    /// Starts as true, so the page treats InTouch as present until the FailedToInstallPayload case
    /// checks it. ResetData sets it to false.
    /// </summary>
    bool _isInTouchInstalledAndRunning = true;
    /// <summary>
    /// Stays null unless Start reaches the FailedToInstallPayload case, and ResetData sets it back
    /// to null.
    /// </summary>
    ICollection<PayloadAppResult> _payloadAppResults;
    Translation _operationsResultMessage;
    IconState _operationResultIcon;

    public ConfirmationAndLaunchViewModel(
        ITranslationService translator,
        ILogger logger,
        IInstallSession installSession,
        IInTouchClient inTouchClient,
        ISymbolicLink symbolicLink,
        IServiceManager serviceManager,
        IProcessManager processManager,
        IRebootManager rebootManager,
        IPromptsService promptsService,
        IMessageAggregator messageAggregator,
        ISetupErrorMessageFactory setupErrorMessageFactory,
        Stopwatch sw) : base(translator)
    {
        _translator = translator;
        _logger = logger;
        _sw = sw;
        _inTouchClient = inTouchClient;
        _symbolicLink = symbolicLink;
        _serviceManager = serviceManager;
        _processManager = processManager;
        _rebootManager = rebootManager;
        _promptsService = promptsService;
        _setupErrorMessageFactory = setupErrorMessageFactory;
        _installSession = installSession;

        // Labels are resolved once here. The payload failure text is formatted with the bundle
        // name that the session holds at construction time.
        NextText = translator.GetResource("ConfirmationAndLaunch_NextText_Finish");
        RestartText = translator.GetResource("ConfirmationAndLaunch_PreviousText_Retry");
        FailedToInstallPayloadPackageText = translator.GetFormattedResource("Setup_FailedToInstallPayloadPackage", installSession.Bundle.Name);
        OptionEnableAutoUpdatesText = translator.GetResource("Option_EnableAutoUpdates");
        OptionLaunchInTouchText = translator.GetResource("Option_LaunchInTouch");
        OptionRebootText = translator.GetResource("Option_Reboot");
        CollectSupportFiles = translator.GetResource("CollectSupportFilesLabel");
        // The backing field already starts as null, so the setter's reference check returns early
        // and no change is raised.
        OperationsResultMessage = null; // == default

        // The subscription is awaited synchronously, so it is in place before the constructor
        // returns.
        messageAggregator.SubscribeAsync(this, Broadcast.HostName, Broadcast.DefaultChannel).Wait();

        // Completion is signalled once at construction and is not reset in Start, so Finish is
        // available without any user input.
        NotifyCompletion();
    }

    /// <summary>
    /// Retry is offered when the status allows it or when any collected operation failed. A failure
    /// reported over messaging can therefore enable Retry even for a status that is not retryable.
    /// </summary>
    public override bool CanRestart => FinishStatus.CanRetry() || HasOperationError;
    public override bool ShowNextButton => true;
    public override bool CanCancel => false;

    /// <summary>
    /// Like the other option setters, it skips equal values, so bindings only hear about real
    /// changes.
    /// </summary>
    public IconState OperationResultIcon
    {
        get => _operationResultIcon;
        set
        {
            if (_operationResultIcon == value)
                return;

            _operationResultIcon = value;
            NotifyOfPropertyChange(() => OperationResultIcon);
        }
    }

    public Translation OperationsResultMessage
    {
        get => _operationsResultMessage;
        set
        {
            // The check compares references, so a different Translation instance with the same
            // text still raises a change.
            if (ReferenceEquals(_operationsResultMessage, value))
                return;

            _operationsResultMessage = value;
            NotifyOfPropertyChange(() => OperationsResultMessage);
        }
    }

    public Translation OptionRebootText { get; }
    public Translation OptionEnableAutoUpdatesText { get; }
    public Translation OptionLaunchInTouchText { get; }
    public Translation CollectSupportFiles { get; }
    public Translation FailedToInstallPayloadPackageText { get; }

    public SetupFinishStatus FinishStatus
    {
        get => _finishStatus;
        set
        {
            if (_finishStatus == value)
                return;

            _finishStatus = value;
            NotifyOfPropertyChange(() => FinishStatus);
        }
    }

    /// <summary>
    /// A new command is built on every get. Despite the name, its handler collects a support data
    /// zip.
    /// </summary>
    public RelayCommand<object> OpenLogCommand =>
        new(_ => OpenLogCommandHandler());

    public bool IsOpenLogAvailable
    {
        get => _isOpenLogAvailable;
        set
        {
            if (_isOpenLogAvailable == value)
                return;

            _isOpenLogAvailable = value;
            NotifyOfPropertyChange(() => IsOpenLogAvailable);
        }
    }

    public bool IsRebootAutomaticallyAvailable
    {
        get => _isRebootAutomaticallyAvailable;
        set
        {
            if (_isRebootAutomaticallyAvailable == value)
                return;

            _isRebootAutomaticallyAvailable = value;
            NotifyOfPropertyChange(() => IsRebootAutomaticallyAvailable);
        }
    }

    public bool RebootAutomatically
    {
        get => _rebootAutomatically;
        set
        {
            if (_rebootAutomatically == value)
                return;

            _rebootAutomatically = value;
            NotifyOfPropertyChange(() => RebootAutomatically);
        }
    }

    public bool IsLaunchInTouchAvailable
    {
        get => _isLaunchInTouchAvailable;
        set
        {
            if (_isLaunchInTouchAvailable == value)
                return;

            _isLaunchInTouchAvailable = value;
            NotifyOfPropertyChange(() => IsLaunchInTouchAvailable);
        }
    }

    public bool LaunchInTouch
    {
        get => _launchInTouch;
        set
        {
            if (_launchInTouch == value)
                return;

            _launchInTouch = value;
            NotifyOfPropertyChange(() => LaunchInTouch);
        }
    }

    public bool IsEnableAutoUpdatesSettingAvailable
    {
        get => _isEnableAutoUpdatesSettingAvailable;
        set
        {
            if (_isEnableAutoUpdatesSettingAvailable == value)
                return;

            _isEnableAutoUpdatesSettingAvailable = value;
            NotifyOfPropertyChange(() => IsEnableAutoUpdatesSettingAvailable);
        }
    }

    public bool EnableAutoUpdatesSetting
    {
        get => _enableAutoUpdatesSetting;
        set
        {
            if (_enableAutoUpdatesSetting == value)
                return;

            _enableAutoUpdatesSetting = value;
            NotifyOfPropertyChange(() => EnableAutoUpdatesSetting);
        }
    }

    public bool IsInTouchInstalledAndRunning
    {
        get => _isInTouchInstalledAndRunning;
        set
        {
            if (_isInTouchInstalledAndRunning == value)
                return;

            _isInTouchInstalledAndRunning = value;
            NotifyOfPropertyChange(() => IsInTouchInstalledAndRunning);
        }
    }

    public ICollection<PayloadAppResult> PayloadAppResults
    {
        get => _payloadAppResults;
        // Unlike the other setters, this one has no equality check. It also raises
        // AnyPayloadAppFailed, because that value is derived from this list.
        private set
        {
            _payloadAppResults = value;
            NotifyOfPropertyChange(() => PayloadAppResults);
            NotifyOfPropertyChange(nameof(AnyPayloadAppFailed));
        }
    }

    /// <summary>
    /// Only checks that results exist: it is true for any non-null list with at least one entry,
    /// whatever state each entry holds.
    /// </summary>
    public bool AnyPayloadAppFailed => PayloadAppResults is not null && PayloadAppResults.Any();

    public override void Start()
    {
        // The extra parameters are used only to format the FailedToInstallPrerequisite message.
        var (finishStatus, extraParameters) = _installSession.FinishStatusAndExtraParameters;
        var args = extraParameters;
        FinishStatus = finishStatus;

        // The first operation whose exit code is neither Canceled nor Success wins. The status
        // switch is then skipped, but FinishStatus is still set above and later drives the exit
        // code in GoNext.
        var operationError = _operationsCompletedResult.FirstOrDefault(o => o.ExitCode is not OperationExitCodeEnum.Canceled and not OperationExitCodeEnum.Success);
        if (operationError is not null)
        {
            OperationResultIcon = IconState.Failed;
            OperationsResultMessage = _setupErrorMessageFactory.Create(operationError);
            IsOpenLogAvailable = true;
        }
        else
        {
            // Each case sets the icon and the message, and turns on only the options it needs.
            // Options it does not touch keep their current values, which are false unless a
            // previous run set them and ResetData was not called.
            switch (FinishStatus)
            {
                case SetupFinishStatus.Succeeded:
                    OperationResultIcon = IconState.Succeeded;
                    OperationsResultMessage = Translator.GetResource("Setup_CompletedWithSuccess");
                    IsOpenLogAvailable = true;
                    IsEnableAutoUpdatesSettingAvailable = true;
                    IsLaunchInTouchAvailable = true;
                    LaunchInTouch = true;
                    break;
                case SetupFinishStatus.TimeoutOnPrerequisiteInstall:
                    OperationResultIcon = IconState.Failed;
                    OperationsResultMessage = Translator.GetResource("Setup_Timeout");
                    IsOpenLogAvailable = true;
                    IsRebootAutomaticallyAvailable = true;
                    RebootAutomatically = true; // by default
                    // The reboot is scheduled with the session's language, mode, selected apps,
                    // quiet mode and GDPR choice. The numeric argument differs between the three
                    // scheduling cases: 2 here, 3 and 1 below.
                    _rebootManager.ScheduleReboot(_installSession.SelectedLanguageLcid, _installSession.Mode, _installSession.BundleSelectedApps, 2, _installSession.QuietMode, _installSession.GDPRSelectedOption);
                    break;
                case SetupFinishStatus.Failed:
                    OperationResultIcon = IconState.Failed;
                    OperationsResultMessage = Translator.GetResource("Setup_Failed");
                    IsOpenLogAvailable = true;
                    break;
                case SetupFinishStatus.FailedFileNotFound:
                    OperationResultIcon = IconState.Failed;
                    OperationsResultMessage = Translator.GetResource("Setup_FailedFileNotFound");
                    IsOpenLogAvailable = true;
                    break;
                case SetupFinishStatus.FailedFileInvalid:
                    OperationResultIcon = IconState.Failed;
                    OperationsResultMessage = Translator.GetResource("Setup_FailedFileInvalid");
                    IsOpenLogAvailable = true;
                    break;
                case SetupFinishStatus.FailedToInstallPrerequisite:
                    OperationResultIcon = IconState.Failed;
                    OperationsResultMessage = Translator.GetFormattedResource("Setup_FailedToInstallPrerequisite", args);
                    IsOpenLogAvailable = true;
                    break;
                case SetupFinishStatus.DeprecatedSetupInstalled:
                    OperationResultIcon = IconState.Failed;
                    OperationsResultMessage = Translator.GetResource("Setup_DeprecatedSetupsInstalled");
                    // don't have the update logs in this case
                    break;
                case SetupFinishStatus.FailedPayloadPackageNotFound:
                    OperationResultIcon = IconState.Failed;
                    OperationsResultMessage = Translator.GetFormattedResource("Setup_FailedPayloadPackageNotFound", _installSession.Bundle.Name);
                    IsOpenLogAvailable = true;
                    break;
                case SetupFinishStatus.FailedToInstallPayload:
                    // Both conditions must hold: the static installed flag and the service
                    // "InTouch" being installed and running.
                    IsInTouchInstalledAndRunning = InTouchService.InTouchInstalled && _serviceManager.IsInstalledAndRunning("InTouch");
                    if (IsInTouchInstalledAndRunning is false)
                    {
                        OperationResultIcon = IconState.Failed;
                        OperationsResultMessage = null;
                        IsOpenLogAvailable = true;
                    }
                    else
                    {
                        OperationResultIcon = IconState.Warning;
                        OperationsResultMessage = Translator.GetResource("Setup_FailedOnPayloadTryAgain");
                        IsOpenLogAvailable = true;
                        IsEnableAutoUpdatesSettingAvailable = true;
                        IsLaunchInTouchAvailable = true;
                        LaunchInTouch = true;
                    }
                    // Dispatcher.Invoke builds and assigns the list on the UI thread and blocks
                    // until it is done. Each entry takes the app name key and the first tuple
                    // item, a TaskResult.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PayloadAppResults = _installSession.BundleSelectedAppsResult.Select(kvp => new PayloadAppResult(kvp.Key, kvp.Value.Item1, Translator)).ToList();
                    });

                    break;
                case SetupFinishStatus.WaitingForReboot:
                    OperationResultIcon = IconState.Warning;
                    OperationsResultMessage = Translator.GetResource("Setup_WaitingForReboot");
                    IsRebootAutomaticallyAvailable = true;
                    // Takes the session's preference, unlike the timeout case, which turns
                    // automatic reboot on by default.
                    RebootAutomatically = _installSession.ShouldRebootAutomatically;
                    break;
                case SetupFinishStatus.PrerequisitesRequiresRebootToContinue:
                    OperationResultIcon = IconState.Warning;
                    OperationsResultMessage = Translator.GetResource("Setup_WaitingForReboot");
                    IsRebootAutomaticallyAvailable = true;
                    RebootAutomatically = _installSession.ShouldRebootAutomatically;
                    _rebootManager.ScheduleReboot(_installSession.SelectedLanguageLcid, _installSession.Mode, _installSession.BundleSelectedApps, 3, _installSession.QuietMode, _installSession.GDPRSelectedOption);
                    break;
                // Launch is offered here but LaunchInTouch is not set, so the box is not
                // pre-checked by this case.
                case SetupFinishStatus.SucceededToInstallPayloadButRequiresRestart:
                    OperationResultIcon = IconState.Warning;
                    OperationsResultMessage = Translator.GetResource("Setup_CompletedButRequiresRestart");
                    IsOpenLogAvailable = true;
                    IsEnableAutoUpdatesSettingAvailable = true;
                    IsLaunchInTouchAvailable = true;
                    IsRebootAutomaticallyAvailable = true;
                    RebootAutomatically = _installSession.ShouldRebootAutomatically;
                    break;
                case SetupFinishStatus.WindowsUpdatesRequiresRebootToContinue:
                    OperationResultIcon = IconState.Warning;
                    OperationsResultMessage = Translator.GetResource("Setup_WindowsUpdatesWaitingForReboot");
                    IsRebootAutomaticallyAvailable = true;
                    RebootAutomatically = _installSession.ShouldRebootAutomatically;
                    _rebootManager.ScheduleReboot(_installSession.SelectedLanguageLcid, _installSession.Mode, _installSession.BundleSelectedApps, 1, _installSession.QuietMode, _installSession.GDPRSelectedOption);
                    break;
                case SetupFinishStatus.Canceled:
                    OperationResultIcon = IconState.Warning;
                    OperationsResultMessage = Translator.GetResource("Setup_Canceled");
                    break;
                case SetupFinishStatus.DowngradeDetected:
                    OperationResultIcon = IconState.Warning;
                    OperationsResultMessage = Translator.GetResource("Setup_DowngradeDetected");
                    break;
                case SetupFinishStatus.InvalidUpgradeScenarioDetected:
                    OperationResultIcon = IconState.Warning;
                    OperationsResultMessage = Translator.GetResource("Setup_InvalidUpgradeScenarioDetected");
                    break;
                // Offers a reboot but, like WaitingForReboot, schedules none.
                case SetupFinishStatus.PreviousUninstallRequiresReboot:
                    OperationResultIcon = IconState.Warning;
                    OperationsResultMessage = Translator.GetResource("Setup_WaitingForReboot");
                    IsRebootAutomaticallyAvailable = true;
                    RebootAutomatically = _installSession.ShouldRebootAutomatically;

                    break;
                case SetupFinishStatus.ExecutionFromBrowserTempFolderIsDenied:
                    OperationResultIcon = IconState.Warning;
                    OperationsResultMessage = Translator.GetResource("Setup_ExecutionFromBrowserTempFolderIsDenied");
                    IsOpenLogAvailable = true;
                    break;
                case SetupFinishStatus.QuietModeNotSupported:
                    OperationResultIcon = IconState.Warning;
                    OperationsResultMessage = Translator.GetResource("Setup_QuietModeNotSupported");
                    IsOpenLogAvailable = true;
                    break;
                // Any status not listed throws, so a new SetupFinishStatus member needs its own
                // case here.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        // Runs for both the operation-error path and the status path. It stops the shared
        // stopwatch before logging.
        LogSetupFinish(_sw, FinishStatus, _installSession);

        // In quiet mode the page finishes by itself: GoNext runs on the UI thread straight after
        // Start, using the options set above.
        if (_installSession.QuietMode)
            Application.Current.Dispatcher.Invoke(GoNext);
    }

    public override Action GoNext => () =>
    {
        // The process exit code is the numeric value of FinishStatus, even when a messaging
        // failure set the icon and the message.
        ExecutionResult.SetExitCode((int)FinishStatus);
        // The auto-updates choice is sent only for the two success statuses, and never in quiet
        // mode.
        if (FinishStatus == SetupFinishStatus.Succeeded || FinishStatus == SetupFinishStatus.SucceededToInstallPayloadButRequiresRestart)
        {
            if (!_installSession.QuietMode)
                _inTouchClient.UpdateAutoUpdatesSetting(EnableAutoUpdatesSetting);
        }

        // The three statuses kept here are exactly those for which Start calls ScheduleReboot.
        // Every other status erases the temp folder.
        switch (FinishStatus)
        {
            case SetupFinishStatus.TimeoutOnPrerequisiteInstall:
            case SetupFinishStatus.PrerequisitesRequiresRebootToContinue:
            case SetupFinishStatus.WindowsUpdatesRequiresRebootToContinue:
                break;
            default:
                ClearTempFolder();
                break;
        }

        // The restart is requested with zero delay and before the launch and shutdown steps below.
        if (RebootAutomatically)
            Process.Start("shutdown.exe", "-r -t 0");

        // Quiet mode skips the launch even if LaunchInTouch is true.
        if (LaunchInTouch && !_installSession.QuietMode)
            LaunchInTouchApp();

        _logger.Debug("Setup is Shutting down");
        // Reached on every path through GoNext, because launch failures are caught inside
        // LaunchInTouchApp.
        Application.Current.Shutdown();
    };

    public override Action Restart => ResetData;

    /// <summary>
    /// Appends every message as it arrives, with no deduplication. Only ResetData empties the list.
    /// </summary>
    public void Read(OperationCompleted message) =>
        _operationsCompletedResult.Add(message);

    /// <summary>
    /// Uses the same exit-code predicate as Start, so CanRestart agrees with the failure branch.
    /// </summary>
    bool HasOperationError =>
        _operationsCompletedResult?.Any(o => o.ExitCode is not OperationExitCodeEnum.Canceled and not OperationExitCodeEnum.Success) is true;

    /// <summary>
    /// Local time to the millisecond, so each prompt proposes a new name of the form
    /// InTouch_Support_Data_ followed by date, time and milliseconds, then .zip.
    /// </summary>
    static string GetSupportDataFileName()
    {
        var now = DateTime.Now;
        return $"InTouch_Support_Data_{now:yyyyMMdd_HHmmss_fff}.zip";
    }

    void OpenLogCommandHandler()
    {
        var myDocuments = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "InTouch");
        var options = new FileNamePromptOptions
        {
            DefaultExtension = "*.zip",
            Filter = $"{_translator.GetResource("SystemInformationFileType")} (*.zip)|*.zip",
            InitialDirectory = myDocuments,
            FileName = GetSupportDataFileName(),
            MultiSelect = false
        };

        // A null or blank path, as from a canceled dialog, ends the handler before any collection
        // starts.
        var outputFilePath = _promptsService.PromptForSaveFile(options)?.Trim();

        if (string.IsNullOrWhiteSpace(outputFilePath))
            return;

        var viewModelSupportData = new CollectSupportFilesViewModel(outputFilePath, _translator);
        var window = new CollectSupportFilesView
        {
            DataContext = viewModelSupportData,
            Owner = Application.Current.MainWindow
        };

        // Closes the dialog when the view model asks for it.
        viewModelSupportData.OnRequestClose += OnRequestCloseWindow(window);

        // Collection runs on the thread pool while ShowDialog runs a modal loop on this thread.
        // When the view model requests a close, the window closes, ShowDialog returns, and Wait
        // holds this thread until collection ends. If the user closes the dialog early, Wait
        // blocks until the task finishes.
        var task = Task.Run(viewModelSupportData.CollectSupportDataFile);

        window.ShowDialog();
        task.Wait();


        viewModelSupportData.OnRequestClose -= OnRequestCloseWindow(window);
        // Disposed only after the collection task has completed.
        viewModelSupportData.Dispose();
    }

    /// <summary>
    /// The close is marshalled through the dispatcher because the event can be raised from the
    /// background collection thread.
    /// </summary>
    static EventHandler OnRequestCloseWindow(CollectSupportFilesView window) =>
        (_, _) => Application.Current.Dispatcher.Invoke(window.Close);

    void LaunchInTouchApp()
    {
        try
        {
            // Resolves any symbolic link so the launcher gets the real executable path.
            var inTouchAppPath = _symbolicLink.GetRealPath(InTouchAppPath());
            _logger.Debug($"Launching InTouch App from {inTouchAppPath}");

            // Starts the app as the desktop user through the task scheduler. Result only says
            // whether that succeeded, and it is only logged.
            var result = RunProcessUtil.RunAsDesktopUserWithTaskScheduler(new FileInfo(inTouchAppPath).FullName, _logger);
            if (result.Result)
                _logger.Debug("InTouch App launched");
            else
                _logger.Error("Failed to launch InTouch App");
        }
        catch (Exception ex)
        {
            // Exceptions are logged and swallowed, so a failed launch never stops GoNext from
            // shutting down.
            _logger.Error($"Failed to launch InTouch App {ex.Message}");
        }
    }

    void ResetData()
    {
        // Clears the collected errors and every option flag so the next Start begins from a clean
        // state. The icon and the message are not reset because every branch of Start sets them
        // again.
        _operationsCompletedResult.Clear();
        IsEnableAutoUpdatesSettingAvailable = false;
        IsLaunchInTouchAvailable = false;
        IsOpenLogAvailable = false;
        IsInTouchInstalledAndRunning = false;
        IsRebootAutomaticallyAvailable = false;
        RebootAutomatically = false;
        LaunchInTouch = false;
        PayloadAppResults = null;
        ClearTempFolder();
    }

    void ClearTempFolder()
    {
        _logger.Debug($"Terminating all processes on Temporary folder: {_installSession.TempFolderPath}");
        // Processes running from the folder are killed first, so that files they hold open do not
        // block the deletion.
        _processManager.KillAllRunningProcessesOnPath(_installSession.TempFolderPath);

        _logger.Debug($"Erasing Temporary folder: {_installSession.TempFolderPath}");
        var result = EraseFolder(_installSession.TempFolderPath);
        // Only logged. Callers go on whether or not the erase worked.
        _logger.Debug(result ? "Erased Temporary folder" : "Failed to erase Temporary folder");
    }

    public static bool EraseFolder(string tempFolder)
    {
        const int timeoutMilliseconds = 8000;
        // Paths containing a double quote or a percent sign are refused, because the path is
        // placed inside a quoted cmd argument. There, a quote would end the argument and a percent
        // sign could expand a variable.
        if (tempFolder is not null && tempFolder.IndexOfAny(new[] { '"', '%' }) >= 0)
            return false;

        // cmd runs rmdir with /S to remove the whole tree and /Q to skip the confirmation prompt,
        // and no console window is shown.
        var processStartInfo = new ProcessStartInfo(@"cmd", @"/c rmdir /Q /S """ + tempFolder + "\"")
        {
            RedirectStandardError = false,
            RedirectStandardOutput = false,
            UseShellExecute = false,
            CreateNoWindow = true
        };
        var process = new Process { StartInfo = processStartInfo };
        using (process)
        {
            process.Start();
            // Returns true when cmd exits within 8000 ms, without checking its exit code. On a
            // timeout it returns false.
            return process.WaitForExit(timeoutMilliseconds);
        }
    }

    static string InTouchAppPath() =>
        Path.Combine(Configurations.Conventions.InTouchAppFolder, "InTouch.App.exe");

    void LogSetupFinish(Stopwatch sw, SetupFinishStatus finishStatus, IInstallSession session)
    {
        sw.Stop();
        // Falls back to a new Payload when the bundle has no apps, so the bundle message then
        // prints that object's default values.
        var app = session.Bundle.Apps.FirstOrDefault() ?? new Payload();
        // A defined bundle reports its first app; otherwise the installer manifest's channel and
        // version are logged under the name InTouch.
        var finishMessage = session.Bundle.IsDefined
            ? $"Install session finished for '{app.AppName}' '{app.Channel}' with version '{app.Version}' with status '{finishStatus}'"
            : $"Install session finished for 'InTouch' '{session.InstallerManifest.Channel}' with version '{session.InstallerManifest.Version}' with status '{finishStatus}'";

        // Only the plain Failed status logs at Error level. Every other status, including other
        // failures, logs at Info.
        if (finishStatus is SetupFinishStatus.Failed)
            _logger.Error(finishMessage);
        else
            _logger.Info(finishMessage);
    }
}

/// <summary>
/// One row of per-app results shown after a payload install failure.
/// </summary>
public class PayloadAppResult
{
    public string App { get; }
    public IconState State { get; }
    public Translation Tooltip { get; }

    public PayloadAppResult(string app, TaskResult result, ITranslationService translator)
    {
        App = app;
        // Success and Canceled map directly, and every other TaskResult shows as Failed.
        State = result switch
        {
            TaskResult.Success => IconState.Succeeded,
            TaskResult.Canceled => IconState.Canceled,
            _ => IconState.Failed
        };

        // The resource key is built from the enum name, so a Failed state looks up
        // Setup_PayloadAppFailed. A key must exist for each state that can be produced.
        Tooltip = translator.GetResource($"Setup_PayloadApp{State}");
    }
}
