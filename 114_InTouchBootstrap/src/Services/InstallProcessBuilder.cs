/*
 * Builds the install plan as lists of InstallerActivity, each pairing an acquisition task with an
 * execution task and a name delegate. One BuildActivityList call fills seven lists: Windows update
 * checks, deprecated setup checks, preparation (certificate then manifest prerequisites),
 * application install and repair, and payload install and repair. Callers then read these lists
 * through read-only wrappers. Adapters come either from the long constructor or are created by the
 * short one. The tasks share those adapters with the session and the cancellation source passed to
 * BuildActivityList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.PrerequisiteChecks;
using InTouch.Bootstrap.Services.Tasks;
using InTouch.Bootstrap.Services.Tasks.InstallOrRepair;
using InTouch.Bootstrap.Services.Translations;
using InTouch.Bootstrap.Services.Win32Registry.InstallShieldScanner;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.Logging;
using Velnonor.Logging;
using GDPR.Core;

namespace InTouch.Bootstrap.Services
{
    public class InstallProcessBuilder
    {
        private readonly IInstallSession _session;
        private readonly IPrerequisiteCheckFactory _preReqCheckFactory;
        private readonly IProcessAdapter _processAdapter;
        private readonly IFileSystemAdapter _fileSystemAdapter;
        private readonly IRegistryAdapter _registryAdapter;
        private readonly IAssetsAdapter _assetsAdapter;
        private readonly ILogger _logger;
        private readonly IWindowsUpdatesAdapter _windowsUpdatesAdapter;
        private readonly IGlobalSettingsAdapter _globalSettingsAdapter;
        private readonly IVerifyChecksums _verifyChecksums;
        private readonly IMessageAggregator _messageAggregator;
        private readonly IInstallShieldScanner _installShieldScanner;
        private readonly ITranslationService _translator;
        private readonly IGDPRCoreClient _gdprCoreClient;
        /// <summary>
        /// Set only in the short constructor; the long constructor gets it through its chained
        /// call.
        /// </summary>
        private readonly ServiceManager _serviceManager;

        /// <summary>
        /// Chains to the short constructor, which sets the translator, GDPR client, scanner,
        /// aggregator and service manager and creates default adapters. The body below then
        /// replaces those defaults with the injected instances.
        /// </summary>
        public InstallProcessBuilder(
            IInstallSession session,
            IPrerequisiteCheckFactory preReqCheckFactory,
            IProcessAdapter processAdapter,
            IFileSystemAdapter fileSystemAdapter,
            IRegistryAdapter registryAdapter,
            IAssetsAdapter assetsAdapter,
            ILogger logger,
            IWindowsUpdatesAdapter windowsUpdatesAdapter,
            IGlobalSettingsAdapter globalSettingsAdapter,
            ITranslationService translator,
            IGDPRCoreClient gdprCoreClient,
            IInstallShieldScanner installShieldScanner,
            IVerifyChecksums verifyChecksums,
            IMessageAggregator messageAggregator)
            : this(session, logger, translator, gdprCoreClient, installShieldScanner, messageAggregator)
        {
            // These assignments overwrite the defaults the chained constructor already built, so
            // the defaults are still created before being discarded.
            _session = session;
            _preReqCheckFactory = preReqCheckFactory;
            _processAdapter = processAdapter;
            _fileSystemAdapter = fileSystemAdapter;
            _registryAdapter = registryAdapter;
            _assetsAdapter = assetsAdapter;
            _logger = logger;
            _windowsUpdatesAdapter = windowsUpdatesAdapter;
            _globalSettingsAdapter = globalSettingsAdapter;
            _verifyChecksums = verifyChecksums;
        }

        public InstallProcessBuilder(IInstallSession session, ILogger logger, ITranslationService translationService, IGDPRCoreClient gdprCoreClient, IInstallShieldScanner installShieldScanner, IMessageAggregator messageAggregator)
        {
            _session = session;
            _logger = logger;
            _translator = translationService;
            _gdprCoreClient = gdprCoreClient;
            _installShieldScanner = installShieldScanner;
            _messageAggregator = messageAggregator;

           // The prerequisite factory gets its own LocalMachineRegistryAdapter, a separate
           // instance from _registryAdapter.
           _preReqCheckFactory = new PrerequisiteCheckFactory(new LocalMachineRegistryAdapter());
            var processManager = new ProcessManager();
            _processAdapter = new ProcessAdapter(processManager);
            _fileSystemAdapter = new FileSystemAdapter(logger);
           _registryAdapter = new LocalMachineRegistryAdapter();
            _assetsAdapter  = new InternalAssetsAdapter();

            // These two must follow the assignments of _registryAdapter and _fileSystemAdapter,
            // because they take them as arguments; moving them earlier would pass null.
            _windowsUpdatesAdapter = new WindowsUpdateAdapter(_registryAdapter);
            _globalSettingsAdapter = new GlobalSettingsAdapter(_fileSystemAdapter);

            _serviceManager = new ServiceManager(_logger);
            _verifyChecksums = new SHA1ChecksumVerifier();
        }

        /// <summary>
        /// These lists are filled only by BuildActivityList, which appends. A second call would add
        /// every activity again.
        /// </summary>
        private readonly List<InstallerActivity> _windowsUpdateActivities = new List<InstallerActivity>();
        private readonly List<InstallerActivity> _deprecatedSetupsActivities = new List<InstallerActivity>();
        private readonly List<InstallerActivity> _prepActivities = new List<InstallerActivity>();
        private readonly List<InstallerActivity> _appInstallActivities = new List<InstallerActivity>();
        private readonly List<InstallerActivity> _payloadInstallActivities = new List<InstallerActivity>();
        private readonly List<InstallerActivity> _appRepairActivities = new List<InstallerActivity>();
        private readonly List<InstallerActivity> _payloadRepairActivities = new List<InstallerActivity>();

        /// <summary>
        /// Each read wraps the current list in a new read-only view: it shows later additions but
        /// cannot be used to modify the list.
        /// </summary>
        public ReadOnlyCollection<InstallerActivity> WindowsUpdateActivities => new ReadOnlyCollection<InstallerActivity>(_windowsUpdateActivities);
        public ReadOnlyCollection<InstallerActivity> DeprecatedSetupsActivities => new ReadOnlyCollection<InstallerActivity>(_deprecatedSetupsActivities);
        public ReadOnlyCollection<InstallerActivity> PrerequisiteActivities => new ReadOnlyCollection<InstallerActivity>(_prepActivities);
        public ReadOnlyCollection<InstallerActivity> ApplicationInstallActivities => new ReadOnlyCollection<InstallerActivity>(_appInstallActivities);
        public ReadOnlyCollection<InstallerActivity> PayloadInstallActivities => new ReadOnlyCollection<InstallerActivity>(_payloadInstallActivities);
        public ReadOnlyCollection<InstallerActivity> ApplicationRepairActivities => new ReadOnlyCollection<InstallerActivity>(_appRepairActivities);
        public ReadOnlyCollection<InstallerActivity> PayloadRepairActivities => new ReadOnlyCollection<InstallerActivity>(_payloadRepairActivities);


        /// <summary>
        /// Prerequisite checks and the bundle test run here, at build time. The result reflects
        /// machine state when this is called, not when the activities execute.
        /// </summary>
        public void BuildActivityList(ICancellationSource cancellationSource)
        {
            _logger.Debug("[BUILDER] Creating Installer Activities...");

            // The Windows update and deprecated setup checks each get a list of their own with
            // exactly one activity.
            _windowsUpdateActivities.Add(AddWindowsUpdatesRequirementsActivity(cancellationSource));
            _deprecatedSetupsActivities.Add(AddDeprecatedSetupsValidationActivity(cancellationSource));

            // The certificate activity is added before the prerequisites, so it is first in
            // PrerequisiteActivities.
            var certificateActivity = AddCertificateInstallActivity(cancellationSource);
            _prepActivities.Add(certificateActivity);

            var prerequisitesActivities = AddPrerequisiteActivities(cancellationSource);
            _prepActivities.AddRange(prerequisitesActivities);

            var languageSettingsActivities = AddLanguageSettingsActivities(cancellationSource);
            // The same InstallerActivity instance goes into both the install and repair lists, so
            // both paths share its task objects.
            _appInstallActivities.Add(languageSettingsActivities);
            _appRepairActivities.Add(languageSettingsActivities);

            // Install and repair are built as separate activities. isRepair changes only the
            // execution task's label ("Install InTouch" or "Repair InTouch") and the debug text;
            // the acquisition task type is the same.
            var inTouchInstallActivity = AddInTouchInstallationActivities(cancellationSource, false);
            _appInstallActivities.Add(inTouchInstallActivity);

            var inTouchRepairActivity = AddInTouchInstallationActivities(cancellationSource, true);
            _appRepairActivities.Add(inTouchRepairActivity);

            var payloadInstallActivity = AddPayloadInstallationActivities(cancellationSource, false);
            // Null means the session bundle is not defined. Both payload lists then stay empty,
            // and the repair variant is never built.
            if (payloadInstallActivity != null)
            {
                _payloadInstallActivities.Add(payloadInstallActivity);

                var payloadRepairActivity = AddPayloadInstallationActivities(cancellationSource, true);
                _payloadRepairActivities.Add(payloadRepairActivity);
            }
        }

        private InstallerActivity AddLanguageSettingsActivities(ICancellationSource cancellationSource)
        {
            _logger.Debug("[BUILDER] Creating activity to store language preference ...");

            // The acquisition step fetches nothing; the execution step writes the session's
            // language choice through the global settings adapter.
            var acquisition = new NoDownloadTask("no language files to acquire", _logger, cancellationSource);

            var execution = new StoreLanguagePreference("Store language preference", _session,  _globalSettingsAdapter, _logger, cancellationSource);

            // The name delegate queries the translator each time it is invoked, not once here.
            return new InstallerActivity(() => _translator.GetResource("InstallerActivity_LanguagePreferences").Resource, acquisition, execution);
        }

        private InstallerActivity AddWindowsUpdatesRequirementsActivity(ICancellationSource cancellationSource)
        {
            // The actual check sits in the acquisition slot. The execution slot holds an
            // AlreadyInstalledTask that only stands in, as the "nothing to do" label shows.
            var acquisitionTask = new VerifyWindowsUpdatesRequirements(_logger, cancellationSource, _windowsUpdatesAdapter);

            var nothingToDo = new AlreadyInstalledTask("nothing to do", _logger, cancellationSource);

            return new InstallerActivity(() => _translator.GetResource("InstallerActivity_CheckWindowsUpdates").Resource, acquisitionTask, nothingToDo);
        }
        private InstallerActivity AddDeprecatedSetupsValidationActivity(ICancellationSource cancellationSource)
        {
            // Same shape as the Windows update activity: scanning for deprecated setups is the
            // acquisition step, and execution is a no-op task.
            var acquisitionTask = new VerifyDeprecatedSetupsInstalled(_logger, _session, _installShieldScanner, cancellationSource);

            var nothingToDo = new AlreadyInstalledTask("nothing to do", _logger, cancellationSource);

            return new InstallerActivity(() => _translator.GetResource("InstallerActivity_CheckDeprecatedSetups").Resource, acquisitionTask, nothingToDo);
        }

        private InstallerActivity AddPayloadInstallationActivities(ICancellationSource cancellationSource, bool isRepair)
        {
            // Returning null here is how BuildActivityList learns there is no payload.
            if (!_session.Bundle.IsDefined)
            {
                _logger.Debug("[BUILDER] No payload defined ...");
                return null;
            }

            var acquisitionTask = GenerateAcquisitionTaskForFullPayload(cancellationSource, isRepair);
            return new InstallerActivity(() => _session.Bundle.Name, acquisitionTask,
                new InstallPayloadTask(
                    (isRepair ? "Repair" : "Install") + " Payload " + _session.Bundle.Name, _processAdapter,
                    (IBundleAppsManager)_session, _fileSystemAdapter, _registryAdapter, _serviceManager, _logger, cancellationSource, _gdprCoreClient, _messageAggregator));
        }

        private CompositeTask GenerateAcquisitionTaskForFullPayload(ICancellationSource cancellationSource, bool isRepair)
        {
            // isRepair affects only this log text; install and repair get the same acquisition
            // task type.
            _logger.Debug($"[BUILDER] Creating Full {(isRepair ? "repair" : "install")} activities for the payload  {_session.Bundle.Name}...");
            return new AcquirePayloadFromAssetsTask(_logger, _session, _processAdapter, _fileSystemAdapter,
                _assetsAdapter, cancellationSource);
        }

        private InstallerActivity AddInTouchInstallationActivities(ICancellationSource cancellationSource, bool isRepair)
        {
            var acquisitionTask = GenerateInTouchAcquisitionTaskForFull(cancellationSource, isRepair);
            var execution = new InstallInTouchTask((isRepair ? "Repair" : "Install") + " InTouch",
                _session, _processAdapter, _fileSystemAdapter, _logger, _serviceManager, _messageAggregator,
                cancellationSource);
            // Unlike the other activities, the InTouch name is the constant from InTouchService
            // and is not passed through the translator.
            Func<string> getName = () => InTouchService.Name;

            return new InstallerActivity(getName, acquisitionTask, execution);
        }


        private CompositeTask GenerateInTouchAcquisitionTaskForFull(ICancellationSource cancellationSource, bool isRepair)
        {
            _logger.Debug($"[BUILDER] Creating Full {(isRepair ? "repair" : "install")} activities for {InTouchService.Name} ...");
            return new AcquireInTouchFromAssetsTask(_logger, _session, _processAdapter, _fileSystemAdapter, _assetsAdapter, cancellationSource);
        }

        private InstallerActivity AddCertificateInstallActivity(ICancellationSource cancellationSource)
        {
            // The certificate file path is resolved from the assets at build time; nothing is
            // downloaded, and the execution task receives the full path.
            var certificateFilename = _assetsAdapter.GetPath("VELNONORCertificate.cer");

            var acquisition = new NoDownloadTask("Acquire Certificate", _logger, cancellationSource);

            var execution = new InstallCertificateTask("Install Certificate", _processAdapter, _logger, certificateFilename.FullName,
                cancellationSource);

            return new InstallerActivity(() => _translator.GetResource("Certificate").Resource, acquisition, execution);
        }

        private IEnumerable<InstallerActivity> AddPrerequisiteActivities(ICancellationSource cancellationSource)
        {
            var prerequisiteActivities = new List<InstallerActivity>();

            // One activity is added per manifest prerequisite, in manifest order, whether or not
            // it is already installed, so list length always equals the prerequisite count.
            foreach (var prerequisite in _session.InstallerManifest.Prerequisites)
            {
                // The installed check runs now. A prerequisite installed after building is still
                // scheduled, and one removed after building is still skipped.
                if (!_preReqCheckFactory.CreatePrerequisiteCheck(prerequisite).IsInstalled())
                {
                    _logger.Debug("[BUILDER] Creating " + prerequisite.Name + " not yet installed. Creating activity to install it ...");
                    var prerequisiteFilename = _assetsAdapter.GetPath(prerequisite.Filename);

                    // Acquisition checks the bundled file against the manifest's SHA1 value before
                    // the execution task runs it.
                    ISetupTask acquisitionTask = new ValidateFileTask("Validate " + prerequisite.Description, _logger,
                        _fileSystemAdapter, _verifyChecksums, prerequisiteFilename.FullName, prerequisite.SHA1,
                        cancellationSource);

                    var execution = new InstallExecutablePrerequisiteTask("Install " + prerequisite.Description, _processAdapter,
                        _session, _logger, prerequisiteFilename.FullName, prerequisite, cancellationSource);

                    // The variable is declared as ISetupTask, so it is cast back to
                    // IAcquisitionTask for the constructor. The lambda captures this iteration's
                    // prerequisite, because foreach gives each iteration its own variable.
                    prerequisiteActivities.Add(new InstallerActivity(() => prerequisite.Description, (IAcquisitionTask)acquisitionTask, execution));
                }
                else
                {
                    // Already present: a no-download acquisition and an AlreadyInstalledTask keep
                    // a visible entry in the list without running any installer.
                    _logger.Debug("[BUILDER] Creating " + prerequisite.Name + " already installed. Creating activity to skip it ...");

                    var acquisition = new NoDownloadTask("Acquire " + prerequisite.Description, _logger, cancellationSource);

                    var execution = new AlreadyInstalledTask("Install " + prerequisite.Description, _logger, cancellationSource);

                    prerequisiteActivities.Add(new InstallerActivity(() => prerequisite.Description, acquisition, execution));
                }
            }

            return prerequisiteActivities;
        }
    }
}
