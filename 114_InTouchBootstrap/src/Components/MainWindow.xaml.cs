/*
 * Runs the setup window as a single instance: the first process to hold a named mutex applies the
 * theme, builds the view model and waits on a named pipe, while a later launch opens that pipe to
 * bring the first window forward and then closes. The view model loads the installer manifest,
 * creates the working and log folders and a logging and messaging container, then builds the
 * install session, language and setup runner on a background thread, publishing them through
 * property change notifications.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using VELNONOR.Presentation;

using InTouch.IPC.Subscriber;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.Logging;
using InTouch.Bootstrap.Services;
using InTouch.Bootstrap.Services.Arguments;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;
using InTouch.Bootstrap.Services.Win32Registry;
using InTouch.Bootstrap.Services.Win32Registry.InstallShieldScanner;

using GDPR.Core;
using GDPR.Ux;
using InTouch.Bootstrap.Configurations;

using StructureMap;
using StructureMap.Pipeline;

using Velnonor.Logging;
using InTouch.Bootstrap.Components.Runner;
using InTouch.Bootstrap.WPF;

namespace InTouch.Bootstrap.Components
{
    public partial class MainWindow : VELNONOR.Presentation.Controls.Window
    {
        /// <summary>
        /// Shared by the whole process; set when the owning window closes, and tested by the
        /// listening loop after each wake-up so it can stop.
        /// </summary>
        private static ManualResetEvent Finish { get; } = new ManualResetEvent(false);

        /// <summary>
        /// Decides whether this window is the primary instance; the Closed handler releases the
        /// mutex and sets Finish only when it is true.
        /// </summary>
        private bool _isMutexOwned;

        public const string PipeName = "in.touch.setups.pipe";

        public MainWindow()
        {
            if (RunArguments.Quiet)
                Hide();

            InitializeComponent();

            var singleInstance = new Mutex(true, "in.touch.setups.1b78ec36-35d4-4eaa-9b2f-2fe6ed767517");
            Closed += (sender, args) =>
            {
                if (!_isMutexOwned) return;

                singleInstance.ReleaseMutex();
                Finish.Set();
            };

            // A zero timeout makes this a non-blocking test: it fails at once when another process
            // already holds the mutex, sending this window down the notify-and-close branch.
            _isMutexOwned = singleInstance.WaitOne(TimeSpan.Zero);

            if (_isMutexOwned)
            {
                ThemeManager.ApplyTheme(Application.Current, "TechBlue");
                DataContext = new MainWindowViewModel();
                ListenToOtherInstances();
            }
            else
            {
                NotifyRunningInstance();
            }
        }

        /// <summary>
        /// The primary instance connects as a pipe client in a loop; each connection comes from a
        /// later launch creating the server, and the UI context captured here is used to run the
        /// Topmost change on the UI thread.
        /// </summary>
        private void ListenToOtherInstances()
        {
            var sync = SynchronizationContext.Current;

            Task.Run(() =>
            {
                do
                {
                    using var pipeClient = new NamedPipeClientStream(".", PipeName, PipeDirection.In);

                    pipeClient.Connect();
                    sync.Send(_ =>
                    {
                        // Setting Topmost and then restoring it raises the window above others
                        // without leaving it pinned there.
                        var oldState = Topmost;
                        Topmost = true;
                        Topmost = oldState;
                    }, null);
                    pipeClient.Close();
                } while (!Finish.WaitOne(TimeSpan.Zero));
            });
        }

        /// <summary>
        /// Runs in a later instance: the connection itself is the whole message, so the server just
        /// waits for the primary's loop, closes, and queues Close because the window is still
        /// inside its constructor.
        /// </summary>
        private void NotifyRunningInstance()
        {
            using var pipeServer = new NamedPipeServerStream(PipeName, PipeDirection.Out);

            pipeServer.WaitForConnection();
            pipeServer.Close();
            Dispatcher.BeginInvoke(new Action(Close));
        }
    }

    public class MainWindowViewModel : PropertyChangedBase
    {
        public Services.Translations.Translation AppTitle { get; }

        public Services.Translations.Translation MinimizeTooltip { get; }

        public Services.Translations.Translation CloseTooltip { get; }

        private RelayCommand<object> _exitApplication;

        public RelayCommand<object> ExitApplication
        {
            get => _exitApplication;
            private set
            {
                _exitApplication = value;
                // A null name reports every property as changed; this setter is reached from the
                // background task in the constructor.
                NotifyOfPropertyChange(null);
            }
        }

        private SetupRunnerViewModel _setupRunner;

        public SetupRunnerViewModel SetupRunner
        {
            get => _setupRunner;
            private set
            {
                _setupRunner = value;
                NotifyOfPropertyChange(null);
            }
        }

        public MainWindowViewModel()
        {
            var internalAssetsAdapter = new InternalAssetsAdapter();
            // A missing manifest stops startup here, before any folder or container is created.
            var installerManifest = internalAssetsAdapter.GetContent<InstallerManifest>("InstallerManifest.json");
            if (installerManifest == null)
            {
                throw new FileNotFoundException("Failed to load installation manifest. file not found in assets folder");
            }

            var bundleName = installerManifest.BundleName ?? "InTouch";
            var (tempFolderPath, logsFilePath) = EnsureTempAndLogFolder(RunArguments.Cache, bundleName);

            var container = new Container();
            container.Configure(cfg =>
            {
                cfg.AddRegistry(new LoggingRegistry(isDebug: false, logFile: logsFilePath));
                cfg.AddRegistry(new SubscriberRegistry());
                cfg.For<IPromptsService>().Use<PromptsService>().Transient();
            });

            container.WhatDoIHave();

            var messageAggregator = container.GetInstance<IMessageAggregator>();
            var logger = container.GetInstance<ILogger>();
            var translator = new TranslationService();
            AppTitle = translator.GetFormattedResource("AppTitle", bundleName);
            CloseTooltip = translator.GetResource("Window_CloseButton_Tooltip");
            MinimizeTooltip = translator.GetResource("Window_MinimizeButton_Tooltip");

            var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // Until this task assigns them, SetupRunner and ExitApplication stay null, so bindings
            // see null first.
            Task.Run(() =>
            {
                try
                {
                var gdprCoreClientFactory = new GDPRCoreClientFactory();
                var gdprCoreClient = gdprCoreClientFactory.NewGDPRCoreClient();
                var fileSystemAdapter = new FileSystemAdapter(logger);
                var rebootManager = new RebootManager(fileSystemAdapter, logger, tempFolderPath);

                var bundleManager = CreateBundleService(logger, installerManifest);

                var assetsAdapter = new SetupAssetsAdapter();
                var installSession = new UserTempInstallSession(
                    installerManifest,
                    bundleManager,
                    tempFolderPath,
                    logsFilePath,
                    RunArguments.RebootScheduledAt,
                    RunArguments.Language,
                    RunArguments.Quiet,
                    RunArguments.RebootIfNeeded,
                    rebootManager,
                    logger,
                    internalAssetsAdapter,
                    assetsAdapter);

                // Invoke blocks until the UI thread sets the language, so the runner below is
                // built with the final culture.
                dispatcher.Invoke(() =>
                {
                    SetLanguage(translator, installSession, fileSystemAdapter, logger);
                });

                var gdprClient = new GDPRClientFactory(logger).Create();
                var scanner = new InstallShieldScanner(new LocalMachineRegistryAdapter());

                SetupRunner = new SetupRunnerViewModel(translator, installSession, logger, gdprClient, gdprCoreClient,
                    fileSystemAdapter, scanner, rebootManager, messageAggregator, container.GetInstance<IPromptsService>());

                // Cancels the running stage's session, if there is one, before shutting down.
                ExitApplication = new RelayCommand<object>(_ =>
                {
                    SetupRunner.Stage?.CancelSession();
                    Application.Current.Shutdown();
                }, _ => true);
                }
                catch (Exception e)
                {
                    // Capturing keeps the original stack trace, and rethrowing through the
                    // dispatcher raises the failure on the UI thread instead of leaving it inside
                    // the task.
                    var error = ExceptionDispatchInfo.Capture(e);
                    dispatcher.BeginInvoke(new Action(error.Throw));
                }
            });
        }

        /// <summary>
        /// The GUID folder name is 32 upper-case hex characters with no dashes, such as
        /// 3F2504E04F8911D39A0C0305E82C3301; it names the temp folder only when no cache path is
        /// given, but always names the log session folder.
        /// </summary>
        private static (string tempFolderPath, string logsFilePath) EnsureTempAndLogFolder(string cache, string appName)
        {
            var folderName = Guid.NewGuid().ToString().ToUpper().Replace("-", "");
            var tempFolderPath = cache ?? Path.Combine(Path.GetTempPath(), folderName);

            if (!Directory.Exists(tempFolderPath))
            {
                Directory.CreateDirectory(tempFolderPath);
            }

            var logsFolder = Configurations.Conventions.LogsFolder(appName, folderName);

            if (!logsFolder.Exists)
            {
                logsFolder.Create();
            }

            return (tempFolderPath, logsFolder.FullName);
        }

        private static BundleManager CreateBundleService(ILogger logger, InstallerManifest installerManifest)
        {
            return new BundleManager(
                installerManifest.Bundles,
                logger
            );
        }

        /// <summary>
        /// Priority is an explicit session language, then the global settings value, then the
        /// system LCID; e.g. system 1033, settings 1031 and no session language tries 1031. Whether
        /// or not the translator accepts that LCID, the session records translator.Culture.LCID,
        /// the culture actually in use.
        /// </summary>
        private static void SetLanguage(TranslationService translator, IInstallSession installSession,
            IFileSystemAdapter fileSystemAdapter, ILogger logger)
        {
            logger.Debug($"System Language {translator.Culture.Name} {translator.Culture.LCID}");

            var globalSettingsAdapter = new GlobalSettingsAdapter(fileSystemAdapter);
            var selectedLanguageLcid = globalSettingsAdapter.ReadCultureFromSettingsOrDefaultTo(translator.Culture.LCID);

            if (installSession.IsLanguageDefined)
            {
                selectedLanguageLcid = installSession.Language;
            }

            if (!translator.SetCultureFromLcidIfPossible(selectedLanguageLcid))
            {
                logger.Debug($"Language id {selectedLanguageLcid} is not supported/invalid, default will be used");
            }

            installSession.SelectedLanguageLcid = translator.Culture.LCID;
            logger.Debug($"Setup Starting Language {translator.Culture.Name} {translator.Culture.LCID}");
        }
    }
}
