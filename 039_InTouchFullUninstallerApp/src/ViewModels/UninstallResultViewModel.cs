/*
 * Final wizard page, showing the result of the uninstall. On activation it copies the session's
 * status into FinishStatus and offers a retry only when that status allows one. It exposes one
 * translated message per outcome. On close it records the shown status as the application's finish
 * status, which becomes the exit code.
 */
using InTouch.FullUninstallerApp.Components;
using InTouch.FullUninstallerApp.Services;

namespace InTouch.FullUninstallerApp.ViewModels
{
    public class UninstallResultViewModel : WizardPage
    {
        private readonly IUninstallSession _uninstallSession;

        public Translation UninstallSucceededText { get; }

        public Translation UninstallFailedToStopRunningProcessesText { get;  }

        public Translation UninstallFailedToUninstallServicesText { get;  }
        
        public Translation UninstallFailedToRemoveRegistryKeysText { get; }
        
        public Translation UninstallFailedToDeleteFilesText { get; }

        public Translation UninstallUnexpectedFailureText { get;  }

        private UninstallFinishStatus _finishStatus;
        
        public UninstallFinishStatus FinishStatus
        {
            get => _finishStatus;
            set
            {
                // An unchanged status raises no notification.
                if (_finishStatus == value)
                {
                    return;
                }
                _finishStatus = value;
                NotifyOfPropertyChange();
            }
        }
        
        public UninstallResultViewModel(ITranslationService translator, IUninstallSession uninstallSession) : base(translator)
        {
            _uninstallSession = uninstallSession;
            // Exit is enabled here and labelled as finish, so leaving the wizard from this page is
            // the normal ending.
            CanExit = true;
            ExitText = translator.GetResource("Uninstallation_NextText_Finish");
            GoPreviousText = translator.GetResource("Uninstallation_PreviousText_Retry");
            UninstallSucceededText = translator.GetResource("Uninstall_Succeeded");
            UninstallFailedToStopRunningProcessesText = translator.GetResource("Uninstall_FailedToStopRunningProcesses");
            UninstallFailedToUninstallServicesText = translator.GetResource("Uninstall_FailedToUninstallServices");
            UninstallFailedToRemoveRegistryKeysText = translator.GetResource("Uninstall_FailedToRemoveRegistryKeys");
            UninstallFailedToDeleteFilesText = translator.GetResource("Uninstall_FailedToDeleteFiles");
            UninstallUnexpectedFailureText =  translator.GetResource("Uninstall_UnexpectedFailure");
        }
        
        public override void OnActivate()
        {
            base.OnActivate();
            FinishStatus = _uninstallSession.UninstallStatus;
            // CanRetry on the status decides whether the previous button appears, letting a
            // recoverable failure go back and run the uninstall again.
            CanGoPrevious = _uninstallSession.UninstallStatus.CanRetry();
        }
        
        public override void OnClose()
        {
            base.OnClose();
            // Records the displayed status so that Main returns its exit code.
            ExecutionResult.SetFinishStatus(FinishStatus);
        }
    }
}
