/*
 * Wizard page that runs the uninstall and reports its progress. Activation resets the progress,
 * then runs UninstallExecutor.Uninstall on a thread-pool thread with UninstallProgressReporter as
 * the callback. When the run ends, a status is stored in the shared session. Each progress message
 * is published over IPC, copied into TotalSteps and Step, and logged. In quiet mode the page then
 * closes the wizard; otherwise it moves to the next page.
 */
using System;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.FullUninstallerApp.Components;
using InTouch.FullUninstallerApp.Services;
using InTouch.IPC.Publisher;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.Uninstall.Lib;

namespace InTouch.FullUninstallerApp.ViewModels
{
    public class UninstallViewModel : WizardPage
    {
        private int _totalSteps;
        
        private int _step;

        private readonly IUninstallSession _uninstallSession;

        private readonly IMessagePublisher _messagePublisher;

        private readonly ILogger _logger;

        public int TotalSteps {
            get => _totalSteps;
            set {
                if(_totalSteps == value)
                {
                    return;
                }
                _totalSteps = value;
                NotifyOfPropertyChange(nameof(TotalSteps));
            }
        }

        public int Step
        {
            get => _step;
            set {
                if (_step == value)
                {
                    return;
                }
                _step = value;
                NotifyOfPropertyChange(nameof(Step));
            }
        }
        
        public Translation UninstallText { get; }
        
        public Translation HavingIssuesInstalling { get;  }
        
        public Translation PleaseContact { get;  }
        
        public Translation CustomerSupport { get;  }
        
        public UninstallViewModel(ITranslationService translator, IUninstallSession uninstallSession, IMessagePublisher messagePublisher, ILogger logger) : base(translator)
        {
            _uninstallSession = uninstallSession;
            _messagePublisher = messagePublisher;
            _logger = logger; 
            UninstallText = translator.GetResource("Uninstallation_HeaderText");
            HavingIssuesInstalling = translator.GetResource("HavingIssuesInstalling");
            PleaseContact = translator.GetResource("ContactUs");
            CustomerSupport = translator.GetResource("CustomerSupport");
        }

        public override void OnActivate()
        {
            base.OnActivate();
            ResetProgress();            
            Task.Run(UninstallStrategy)
                .ContinueWith(ProcessUninstallResult);
        }
        
        private void ResetProgress()
        {
            // Starts the progress at 0 of 1 until the first progress message supplies the real
            // total.
            TotalSteps = 1;
            Step = 0;
        }

        private int UninstallStrategy()
        {
            var uninstallExecutorResult = UninstallExecutor.Uninstall(UninstallProgressReporter);
            // The result is returned as an int so that ProcessUninstallResult can check it against
            // the defined UninstallFinishStatus values before casting.
            return (int) uninstallExecutorResult;
        }
        
        private void ProcessUninstallResult(Task<int> resultTask)
        {
            // A fault covers any exception thrown out of the executor or the progress callback.
            if (resultTask.IsFaulted)
            {
                _logger.Debug($"Unexpected failure during uninstall: {resultTask.Exception}");
                _uninstallSession.UninstallStatus = UninstallFinishStatus.UnexpectedFailure;
            }
            else
            {
                // A value that matches no UninstallFinishStatus member becomes UnexpectedFailure
                // instead of being cast to an undefined enum value.
                _uninstallSession.UninstallStatus = Enum.IsDefined(typeof(UninstallFinishStatus), resultTask.Result) ? 
                    (UninstallFinishStatus) resultTask.Result : 
                    UninstallFinishStatus.UnexpectedFailure;

                _logger.Debug($"Uninstall terminated with status: {_uninstallSession.UninstallStatus}");
            }
            
            // With no visible UI in quiet mode, the wizard is closed directly and OnClose still
            // records the session status.
            if (_uninstallSession.QuietMode)
            {
                RaiseCloseEvent(EventArgs.Empty);
                return;
            }
            RaiseGoNextEvent(EventArgs.Empty);
        }
        
        internal void UninstallProgressReporter(UninstallProgressMessage progressMessage) {
            // Wait blocks the uninstall thread until each message is published, so messages go out
            // in order and one step at a time. A publish failure surfaces here as an
            // AggregateException.
            _messagePublisher.PublishByTopicAsync(progressMessage, "UninstallProgressMessage").Wait();
            // This runs on the uninstall thread, so these setters raise their change notifications
            // from that thread and not from the UI thread.
            TotalSteps = progressMessage.Total;
            Step = progressMessage.CompletedStep;
            // For example, CompletedStep 3, Total 5 and Message "Removing files" log as "3/5
            // Removing files".
            var logMessage = $"{progressMessage.CompletedStep}/{progressMessage.Total} {progressMessage.Message}";
            if (progressMessage.Success)
            {
                _logger.Debug(logMessage);
            }
            else
            {
                _logger.Error(logMessage);
            }
        }
        
        public override void OnClose()
        {
            base.OnClose();
            // Records the session status whether the page closes in quiet mode or by user action.
            ExecutionResult.SetFinishStatus(_uninstallSession.UninstallStatus);
        }
    }
}
