/*
 * Main window that allows only one running uninstaller and builds the dependency container. The
 * constructor tries to take a named mutex without waiting. The owner runs Run: a background loop
 * that waits as a named-pipe client and brings the window forward on each connection, then the
 * theme is applied and the DataContext is resolved from the container. A later instance calls
 * NotifyRunningInstance. It serves the pipe once, so the first instance's client connects, and
 * then closes itself. Closing the owning window releases the mutex and sets Finish, which ends the
 * pipe loop.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VELNONOR.Presentation;
using VELNONOR.Presentation.Controls;
using InTouch.Client;
using InTouch.Client.Clients;
using InTouch.Client.Clients.Catalog;
using InTouch.FullUninstallerApp.Services;
using InTouch.FullUninstallerApp.Services.Arguments;
using InTouch.FullUninstallerApp.ViewModels;
using InTouch.IPC.Publisher;
using InTouch.Logging;
using StructureMap;
using static InTouch.FullUninstallerApp.Services.Arguments.RunArguments;

namespace InTouch.FullUninstallerApp.Views
{
    public partial class MainWindow : VELNONOR.Presentation.Controls.Window
    {
        public static string PipeName => "in.touch.uninstall.tool.pipe";
        
        /// <summary>
        /// Static and initially unsignalled. The Closed handler sets it, and the pipe loop checks
        /// it after each connection.
        /// </summary>
        private static ManualResetEvent Finish { get; } = new(false);
        
        private bool OwnMutex { get; set; }
        
        static IContainer CreateAndConfigureContainer()
        {
            var containerBootstrapper = new Container();
            containerBootstrapper.Configure(cfg =>
            {
                cfg.AddRegistry(new LoggingRegistry(false));
                cfg.AddRegistry(new InTouch.IPC.Publisher.PublisherRegistry());
                
                var bootstrapper = new InTouchClientBootstrapper(cfg);
                bootstrapper.RegisterTypes();
                
                // The catalog client comes from the client factory and is kept as a single
                // instance for the application's lifetime.
                cfg.For<ICatalogClient>()
                    .Use(ctx => ctx.GetInstance<IInTouchClientFactory>().GenerateCatalogClient())
                    .Singleton();

                var translator = new TranslationService();
                // A value of -1 means no language was requested, and the translator keeps its
                // default culture.
                if (RunArguments.Language != -1)
                {
                    translator.SetCultureFromLcidIfPossible(RunArguments.Language);
                }
                cfg.For<ITranslationService>().Use(translator).Singleton();

                // The one session instance is shared by every view model, which is how the
                // uninstall page hands its status to the result page and to Main.
                var session = new UninstallSession
                {
                    QuietMode = Quiet,
                    Language = RunArguments.Language
                };
                cfg.For<IUninstallSession>().Use(session).Singleton();
            });
            return containerBootstrapper;
        }
        
        public MainWindow()
        {
            // In quiet mode the window is hidden before its content is built, so the wizard runs
            // without being shown.
            if (Quiet)
            {
                Hide();
            }
            
            InitializeComponent();
            
            var singleInstance = new Mutex(true, "in.touch.uninstall.tool.1b78ec36-35d4-4eaa-9b2f-2fe6ed767517");
            
            // Only the instance that holds the mutex releases it and stops the pipe loop. A second
            // instance closing itself skips both steps.
            Closed += (_, _) =>
            {
                if (!OwnMutex)
                {
                    return;
                }
                singleInstance.ReleaseMutex();
                Finish.Set();
            };
            
            // A zero timeout tests the mutex without blocking and picks the path: the first
            // instance runs the wizard, any later one signals it.
            Action action = singleInstance.WaitOne(TimeSpan.Zero) ? Run : NotifyRunningInstance;
            action();
        }

        private void Run()
        {
            OwnMutex = true;
            var sync = SynchronizationContext.Current;
            Task.Run(() =>
            {
                do
                {
                    // Connect blocks until another instance opens the server end of the pipe.
                    using var client = new NamedPipeClientStream(".", PipeName,
                                                                  PipeDirection.In);
                    client.Connect();

                    // Send runs the delegate on the UI thread captured in Run and waits for it to
                    // finish. When there is no captured context, this step is skipped.
                    sync?.Send(_ =>
                                {
                                    // Setting Topmost to true and then back to its earlier value
                                    // brings the window to the front without leaving it always on
                                    // top.
                                    var topmost = Topmost;
                                    Topmost = true;
                                    Topmost = topmost;
                                },
                                null);

                    client.Close();
                }
                while (!Finish.WaitOne(TimeSpan.Zero));
            });

            ThemeManager.ApplyTheme(Application.Current, "TechBlue");

            var container = CreateAndConfigureContainer();
            DataContext = container.GetInstance<MainWindowViewModel>();
        }

        private void NotifyRunningInstance()
        {
            // WaitForConnection blocks until the first instance's loop connects, so the running
            // instance is brought forward before this one closes.
            using var server = new NamedPipeServerStream(PipeName, PipeDirection.Out);
            server.WaitForConnection();
            server.Close();
            
            // BeginInvoke queues the Close until the dispatcher runs it, which is after the
            // constructor has returned.
            Dispatcher.BeginInvoke(new Action(Close));
        }
    }
}
