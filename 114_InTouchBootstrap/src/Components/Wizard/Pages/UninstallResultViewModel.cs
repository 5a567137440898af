/*
 * Final uninstall page that shows the outcome recorded in the uninstall session, alongside the
 * translated outcome texts. Start copies the session's status into FinishStatus. Next writes that
 * status as the process exit code and shuts the application down. Previous is allowed only when
 * the status permits a retry, as CanRetry decides.
 */
using System;
using System.Windows;
using InTouch.Bootstrap.Services;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;
using static InTouch.Bootstrap.Properties.Resources;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

public class UninstallResultViewModel : WizardPage
{
    #region private fields
    private readonly IUninstallSession _uninstallSession;
    private UninstallFinishStatus _finishStatus;
    #endregion

    #region public properties
    public override bool ShowNextButton { get; } = true;
    /// <summary>
    /// This is never assigned, so cancelling stays off.
    /// </summary>
    public override bool CanCancel { get; }
    public override bool CanGoPrevious => _uninstallSession.UninstallStatus.CanRetry();

    public UninstallFinishStatus FinishStatus
    {
        get => _finishStatus;
        set
        {
            if (_finishStatus == value) return;
            _finishStatus = value;
            NotifyOfPropertyChange();
        }
    }

    public Translation? UninstallSucceededText { get; }

    public Translation? UninstallFailedToStopRunningProcessesText { get; }

    public Translation? UninstallFailedToUninstallServicesText { get; }

    public Translation? UninstallFailedToRemoveRegistryKeysText { get; }

    public Translation? UninstallFailedToDeleteFilesText { get; }

    public Translation? UninstallUnexpectedFailureText { get; }

    public override Action GoNext => delegate 
    {
        // The exit code is the status's underlying integer, and it is set before Shutdown so it is
        // in place when the process ends.
        ExecutionResult.SetExitCode((int)FinishStatus);
        Application.Current.Shutdown();
    };
    
    #endregion

    #region constructor
    public UninstallResultViewModel(ITranslationService translator, IUninstallSession uninstallSession) : base(translator)
    {
        _uninstallSession = uninstallSession;

        NextText = translator.GetResource(nameof(Uninstallation_NextText_Finish));
        PreviousText = translator.GetResource(nameof(Uninstallation_PreviousText_Retry));

        UninstallSucceededText = translator.GetResource(nameof(Uninstall_Succeeded));
        UninstallFailedToStopRunningProcessesText = translator.GetResource(nameof(Uninstall_FailedToStopRunningProcesses));
        UninstallFailedToUninstallServicesText    = translator.GetResource(nameof(Uninstall_FailedToUninstallServices));
        UninstallFailedToRemoveRegistryKeysText   = translator.GetResource(nameof(Uninstall_FailedToRemoveRegistryKeys));
        UninstallFailedToDeleteFilesText          = translator.GetResource(nameof(Uninstall_FailedToDeleteFiles));
        UninstallUnexpectedFailureText            = translator.GetResource(nameof(Uninstall_UnexpectedFailure));

        // Completion is signalled already in the constructor, before Start has set FinishStatus.
        NotifyCompletion();
    }
    #endregion

    public override void Start()
    {
        // The status is read on each Start, so returning to this page after a retry shows the
        // latest session status.
        FinishStatus = _uninstallSession.UninstallStatus;
    }
}
