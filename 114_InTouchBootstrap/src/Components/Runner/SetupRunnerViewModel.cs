/*
 * Chooses which setup wizard to show and publishes it through Stage, which drives Running and
 * NotRunning. AutoRun runs on a thread-pool thread at construction, and again whenever the current
 * wizard raises GoToPrevious. It tests conditions in a fixed priority order and takes the first
 * that matches: temp-folder launch, pending reboot, rebooted execution, nothing installed, quiet
 * mode. Otherwise it shows the mode chooser, whose ModeChosen event leads to RunMode. Each wizard
 * property builds a fresh PageFactory and PagedWizard on every read.
 */
using System;
using System.Reactive;
using System.Threading;
using Velnonor.Logging;
using GDPR.Core;
using GDPR.Ux;
using InTouch.Bootstrap.Components.Wizard;
using InTouch.Bootstrap.Components.Wizard.Pages;
using InTouch.Bootstrap.Services;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;
using InTouch.Bootstrap.Services.Win32Registry;
using InTouch.Bootstrap.Services.Win32Registry.InstallShieldScanner;
using InTouch.Bootstrap.WPF;
using InTouch.IPC.Subscriber.Messaging;

namespace InTouch.Bootstrap.Components.Runner
{
    public class SetupRunnerViewModel : PropertyChangedBase
    {
        private readonly TranslationService _translator;
        private readonly IInstallSessionConfigurator _session;
        private readonly ILogger _logger;
        private readonly IGDPRClient _gdprClient;
        private readonly IGDPRCoreClient _gdprCoreClient;
        private readonly IFileSystemAdapter _fileSystemAdapter;
        private readonly IInstallShieldScanner _installShieldScanner;
        private readonly IRebootManager _rebootManager;
        private readonly IMessageAggregator _messageAggregator;
        private readonly IPromptsService _promptsService;
        private IWizard _stage;

        public bool Running => Stage != null;
        public bool NotRunning => !Running;

        public IWizard Stage
        {
            get => _stage;
            private set
            {
                // Assigning the same instance is a no-op, so its GoToPrevious handler is never
                // attached twice.
                if (_stage == value) return;

                // Detaching from the replaced wizard stops it from restarting the flow after it is
                // gone.
                if (_stage != null)
                    _stage.GoToPrevious -= GoToPreviousWizard;

                _stage = value;

                if (_stage != null)
                    _stage.GoToPrevious += GoToPreviousWizard;

                NotifyOfPropertyChange(null);
                NotifyOfPropertyChange(nameof(Running));
                NotifyOfPropertyChange(nameof(NotRunning));
            }
        }

        public SetupRunnerViewModel(TranslationService translator, IInstallSessionConfigurator session, ILogger logger,
                                    IGDPRClient gdprClient, IGDPRCoreClient gdprCoreClient, IFileSystemAdapter fileSystemAdapter,
                                    IInstallShieldScanner installShieldScanner, 
                                    IRebootManager rebootManager, 
                                    IMessageAggregator messageAggregator,
                                    IPromptsService promptsService)
        {
            _translator = translator;
            _session = session;
            _logger = logger;
            _gdprClient = gdprClient;
            _gdprCoreClient = gdprCoreClient;
            _fileSystemAdapter = fileSystemAdapter;
            _installShieldScanner = installShieldScanner;
            _rebootManager = rebootManager;
            _messageAggregator = messageAggregator;
            _promptsService = promptsService;
            // The constructor returns before any stage is chosen, so Stage is null and Running is
            // false until AutoRun assigns one.
            ThreadPool.QueueUserWorkItem(AutoRun);
        }

        /// <summary>
        /// No factory is cached; every access constructs a new one from the injected services.
        /// </summary>
        private PageFactory PageFactory => new(_translator, _session, _logger,
                                                _gdprClient, _gdprCoreClient, _fileSystemAdapter,
                                                _installShieldScanner, _rebootManager, _messageAggregator, _promptsService);

        private IWizard RebootPage => new PagedWizard(PageFactory.RebootRequired, _session);
        private IWizard InstallWizard => new PagedWizard(PageFactory.Installation, _session);
        private IWizard RebootInstallWizard => new PagedWizard(PageFactory.RebootInstallation, _session);
        private IWizard RebootRepairWizard => new PagedWizard(PageFactory.RebootRepair, _session);
        private IWizard ModeChooser => new PagedWizard(PageFactory.ModeChoices, _session);

        private void GoToPreviousWizard(object sender, EventArgs e)
        {
            // The session is reset and app state refreshed before rerunning, so AutoRun's checks
            // see the current install state. For example, after an uninstall, Bundle.NotInstalled
            // can turn true and route to the install wizard.
            _session.Reset();
            _session.Bundle.RefreshAppsState();
            ThreadPool.QueueUserWorkItem(AutoRun);
        }

        private void AutoRun(object payload)
        {
            // A temp-folder launch outranks every session check and always ends on the reboot
            // page.
            if (BrowserManager.IsRunningFromTempFolder)
            {
                Stage = RebootPage;
                return;
            }

            if (_session.IsExpectingReboot || _session.IsPreviousUninstallExpectingReboot)
            {
                Stage = RebootPage;
                return;
            }

            // After a reboot, the repair flag picks the repair flow; any other rebooted run
            // continues installation.
            if (_session.IsRebootedExecution)
            {
                Stage = _session.IsRepairExecution ? RebootRepairWizard : RebootInstallWizard;
                return;
            }

            // Install mode is set on the session here because no chooser is shown in this branch.
            if (!InTouchService.InTouchInstalled || _session.Bundle.NotInstalled)
            {
                _session.SetMode(SetupMode.Install);
                Stage = InstallWizard;
                return;
            }

            // Quiet mode with something already installed skips the chooser and shows the reboot
            // page.
            if (_session.QuietMode)
            {
                Stage = RebootPage;
                return;
            }

            // The handler is attached before the chooser is shown, so the user's choice cannot be
            // missed.
            _session.ModeChosen += RunMode;
            Stage = ModeChooser;
        }

        private void RunMode(object _, SetupMode modeSelected)
        {
            // Detaching first makes each subscription handle one choice and keeps a later AutoRun
            // from stacking a second handler.
            _session.ModeChosen -= RunMode;

            switch (modeSelected)
            {
                case SetupMode.Install:
                    Stage = InstallWizard;
                    break;
                case SetupMode.Update:
                    Stage = new PagedWizard(PageFactory.ReInstallation, _session);
                    break;
                case SetupMode.Uninstall:
                    Stage = new PagedWizard(PageFactory.Uninstallation, _session);
                    break;
                case SetupMode.Repair:
                    Stage = new PagedWizard(PageFactory.Repair, _session);
                    break;
                case SetupMode.Undefined:
                // An undefined or unknown mode clears Stage, which makes Running false.
                default:
                    Stage = null;
                    break;
            }
        }
    }
}
