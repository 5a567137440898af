/*
 * Builds the ordered list of wizard pages for each setup flow from the shared install session.
 * Every getter constructs new page instances on each access. Installation and Repair also
 * preselect apps on the session when no selector page is shown. RebootPage works as a resume
 * stage: a higher value skips the earlier groups. Value 0 covers the choice pages, 1 covers OS
 * requirements and deprecated setups, 2 covers prerequisites, and 3 covers the application phase.
 * The installer activity lists are built once in the constructor and shared by every runner page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Velnonor.Logging;
using GDPR.Core;
using GDPR.Ux;
using InTouch.Bootstrap.Services;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.Clients;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;
using InTouch.Bootstrap.Services.Win32Registry;
using InTouch.Bootstrap.Services.Win32Registry.InstallShieldScanner;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.Uninstall.Lib;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
	internal class PageFactory : IPageFactory
	{
		private readonly TranslationService _translator;
		private readonly UserTempInstallSession _session;
		private readonly ILogger _logger;
		private readonly IGDPRClient _gdprClient;
		private readonly IFileSystemAdapter _fileSystemAdapter;
		private readonly IRebootManager _rebootManager;
		private readonly IMessageAggregator _messageAggregator;
		private readonly IPromptsService _promptsService;
		private readonly ISetupErrorMessageFactory _setupErrorMessageFactory;

		private readonly InstallProcessBuilder _activityBuilder;

		public IReadOnlyCollection<IWizardPage> ModeChoices => new[]
		{
			new SetupModeChoiceViewModel(_translator, _session)
		};

		public IReadOnlyCollection<IWizardPage> Installation
		{
			get
			{
				var result = new List<IWizardPage>();
				// True only when InTouch is not installed, no culture has been chosen yet, and the
				// run is not quiet. In that case the language page comes first, and it also gives
				// later pages a page to return to.
				var ignoreLanguageCriteria = !InTouchService.InTouchInstalled && !_session.IsCultureSelected && !_session.QuietMode;
				if (ignoreLanguageCriteria)
				{
					result.Add(LanguageScreen);
				}

				if (_session.RebootPage <= 0 && _session.Bundle.IsDefined)
				{
					// Quiet or single-app bundles get no selector page. Instead, every app
					// available for the current mode is selected directly. A Mode other than
					// Install or Update throws ArgumentOutOfRangeException.
					if (_session.QuietMode || _session.Bundle.SingleApp)
					{
						var appsAvailableForInstall = _session.Mode switch
						{
							InTouch.Bootstrap.Services.InstallSession.SetupMode.Install => _session.Bundle.AppsAvailableForInstall,
							InTouch.Bootstrap.Services.InstallSession.SetupMode.Update => _session.Bundle.AppsAvailableForUpdate,
							_ => throw new ArgumentOutOfRangeException()
						};

						_session.SelectApps(appsAvailableForInstall.Select((Payload a) => a.AppName).ToList());
					}
					else
					{
						var canGoPrevious = ignoreLanguageCriteria || !_session.Bundle.NotInstalled;
						result.Add(BundleAppsSelector(canGoPrevious));
					}
				}

				if (_session.RebootPage <= 0 && !_session.IsGDPRSubmitted && !_session.QuietMode)
				{
					// Previous is enabled exactly when an earlier page exists here: the language
					// screen, or the selector page shown for non-single-app bundles.
					var canGoPrevious = ignoreLanguageCriteria || (_session.Bundle.IsDefined && !_session.Bundle.SingleApp);
					result.AddRange(GDPR(canGoPrevious));
				}

				if (_session.RebootPage <= 0 && !_session.IsEULAAccepted && !_session.QuietMode)
				{
					result.AddRange(EULA);
				}

				// OS requirements and deprecated setups both belong to stage 1, so they are
				// skipped together.
				if (_session.RebootPage <= 1)
				{
					result.AddRange(OsRequirements);
				}

				if (_session.RebootPage <= 1)
				{
					result.AddRange(DeprecatedSetups);
				}

				if (_session.RebootPage <= 2)
				{
					result.AddRange(PreRequisites);
				}

				// For a bundle, the payload runner follows the application runner.
				if (_session.RebootPage <= 3)
				{
					result.AddRange(SetupApp);
					if (_session.Bundle.IsDefined)
					{
						result.AddRange(SetupPayload);
					}
				}

				// The confirmation page is always last, whatever the RebootPage value.
				result.AddRange(ConfirmationPage);
				return result;
			}
		}

		public IReadOnlyCollection<IWizardPage> Uninstallation => new IWizardPage[]
		{
			new UninstallConfirmationViewModel(_translator, new InTouchClient(_logger)),
			new UninstallViewModel(_translator, _logger, _session,
				new ProcessAdapter(new ProcessManager()),
				_fileSystemAdapter,
				_messageAggregator
			),
			new UninstallResultViewModel(_translator, _session)
		};

		public IReadOnlyCollection<IWizardPage> Repair
		{
			get
			{
				var pages = new List<IWizardPage>();
				if (_session.RebootPage <= 0 && _session.Bundle.IsDefined && !_session.Bundle.SingleApp)
				{
					pages.Add(BundleAppsSelector(true));
				}
				else if (_session.RebootPage <= 0 && _session.Bundle.IsDefined && _session.Bundle.SingleApp)
				{
					// A single-app repair selects the first app without asking. First throws if
					// the bundle lists no apps.
					_session.SelectApps([_session.Bundle.Apps.First().AppName]);
				}

				if (_session.RebootPage <= 1)
				{
					pages.AddRange(OsRequirements);
				}

				if (_session.RebootPage <= 2)
				{
					pages.AddRange(PreRequisites);
				}

				if (_session.RebootPage <= 3)
				{
					pages.AddRange(RepairApp);
					if (_session.Bundle.IsDefined)
					{
						pages.AddRange(RepairPayload);
					}
				}

				pages.AddRange(ConfirmationPage);
				return pages;
			}
		}

		/// <summary>
		/// Still runs the full Installation getter, including its app preselection, and then drops
		/// the language, GDPR and EULA pages.
		/// </summary>
		public IReadOnlyCollection<IWizardPage> RebootInstallation => Installation
			.Where(page => page is not
				(EulaViewModel or GDPRViewModel or LanguageSelectionViewModel
			)).ToList();

		public IReadOnlyCollection<IWizardPage> RebootRepair => Repair
			.Where(page => page is not
				(EulaViewModel or GDPRViewModel or LanguageSelectionViewModel
					)).ToList();

		/// <summary>
		/// After a required reboot only the confirmation page is shown.
		/// </summary>
		public IReadOnlyCollection<IWizardPage> RebootRequired => ConfirmationPage;

		/// <summary>
		/// Uses the same filter as RebootInstallation, so no interactive choice pages are shown
		/// again.
		/// </summary>
		public IReadOnlyCollection<IWizardPage> ReInstallation
			=> Installation.Where(page => page is not (EulaViewModel or GDPRViewModel or LanguageSelectionViewModel)).ToList();

		public PageFactory(TranslationService translator,
			IInstallSession session,
			ILogger logger,
			IGDPRClient gdprClient,
			IGDPRCoreClient gdprCoreClient,
			IFileSystemAdapter fileSystemAdapter,
			IInstallShieldScanner installShieldScanner,
			IRebootManager rebootManager,
			IMessageAggregator messageAggregator,
			IPromptsService promptsService
		)
		{
			_translator = translator;
			// The one session object serves every facet the pages take (install, uninstall, bundle, culture, EULA, GDPR).
			_session = (UserTempInstallSession)session;
			_logger = logger;
			_gdprClient = gdprClient;
			_fileSystemAdapter = fileSystemAdapter;
			_rebootManager = rebootManager;
			_messageAggregator = messageAggregator;
			_promptsService = promptsService;
			_setupErrorMessageFactory = new SetupErrorMessageFactory(translator);

			_activityBuilder = new InstallProcessBuilder(session, logger, translator, gdprCoreClient, installShieldScanner, messageAggregator);
			// The activity lists are built once here, tied to the session's cancellation source,
			// and reused by every runner page the getters create.
			_activityBuilder.BuildActivityList(_session.CancellationSource);
		}

		private BundleAppsSelectorViewModel BundleAppsSelector(bool canGoPrevious)
			=> new BundleAppsSelectorViewModel(_translator, _session, _logger, canGoPrevious);

		/// <summary>
		/// The session is passed both as the install session and as the culture management object.
		/// </summary>
		private LanguageSelectionViewModel LanguageScreen
			=> new LanguageSelectionViewModel(_translator, _session, _session);

		/// <summary>
		/// The title is a translation resource key. Each call pairs that key with one of the
		/// builder's activity lists in a new runner page.
		/// </summary>
		private Func<string, ReadOnlyCollection<InstallerActivity>, IWizardPage> RunnerFor =>
			(title, activities) => new AcquisitionInstallationViewModel(title, _translator, _session, _logger, activities);

		private IEnumerable<IWizardPage> EULA => new IWizardPage[]
		{
			new EulaViewModel(_translator, _session)
		};

		/// <summary>
		/// The session serves both as the install session and as the GDPR management object that
		/// receives the result.
		/// </summary>
		private IEnumerable<IWizardPage> GDPR(bool canGoPrevious) => new IWizardPage[]
		{
			new GDPRViewModel(_translator, _gdprClient, _session, _session, canGoPrevious)
		};

		private IEnumerable<IWizardPage> OsRequirements => new IWizardPage[]
		{
			RunnerFor("AcquisitionInstallation_PhaseText_WindowsUpdatesPhase",
				_activityBuilder.WindowsUpdateActivities)
		};

		private IEnumerable<IWizardPage> DeprecatedSetups => new IWizardPage[]
		{
			RunnerFor("AcquisitionInstallation_PhaseText_DeprecatedSetupsInstalledPhase",
				_activityBuilder.DeprecatedSetupsActivities)
		};

		private IEnumerable<IWizardPage> PreRequisites => new IWizardPage[]
		{
			RunnerFor("AcquisitionInstallation_PhaseText_SystemPhase",
				_activityBuilder.PrerequisiteActivities)
		};

		private IEnumerable<IWizardPage> SetupApp => new IWizardPage[]
		{
			RunnerFor("AcquisitionInstallation_PhaseText_ApplicationPhase",
				_activityBuilder.ApplicationInstallActivities)
		};

		/// <summary>
		/// Uses the same phase title as SetupApp, so both application runners show the same
		/// heading.
		/// </summary>
		private IEnumerable<IWizardPage> SetupPayload => new IWizardPage[]
		{
			RunnerFor("AcquisitionInstallation_PhaseText_ApplicationPhase",
				_activityBuilder.PayloadInstallActivities)
		};

		private IEnumerable<IWizardPage> RepairApp => new IWizardPage[]
		{
			RunnerFor("AcquisitionInstallation_PhaseText_ApplicationRepairPhase",
				_activityBuilder.ApplicationRepairActivities)
		};

		private IEnumerable<IWizardPage> RepairPayload => new IWizardPage[]
		{
			RunnerFor("AcquisitionInstallation_PhaseText_ApplicationRepairPhase",
				_activityBuilder.PayloadRepairActivities)
		};

		/// <summary>
		/// A fresh set of collaborators, including a new Stopwatch, is created on every access.
		/// </summary>
		private IReadOnlyCollection<IWizardPage> ConfirmationPage => new IWizardPage[]
		{
			new ConfirmationAndLaunchViewModel(
				_translator,
				_logger,
				_session,
				new InTouchClient(_logger),
				new SymbolicLink(),
				new ServiceManager(_logger),
				new ProcessManager(),
				_rebootManager,
				_promptsService,
				_messageAggregator,
				_setupErrorMessageFactory,
				new Stopwatch()
			)
		};
	}
}
