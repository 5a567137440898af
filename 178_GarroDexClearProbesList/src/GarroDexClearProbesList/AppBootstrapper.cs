/*
 * Starts the Caliburn.Micro application: Configure fills a SimpleContainer that the GetInstance,
 * GetAllInstances and BuildUp overrides forward to. On startup it configures Serilog with a
 * console sink and a daily rolling file, logs unhandled domain exceptions, and checks
 * prerequisites. If either check fails it shows the message and shuts down with exit code 1;
 * otherwise it shows the view for IShell. OnExit flushes the log.
 */
using Caliburn.Micro;
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace GarroDexClearProbesList
{
    public class AppBootstrapper : BootstrapperBase
    {
        private SimpleContainer container;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AppBootstrapper() : base(true)
        {
            // Initialize runs the bootstrapper setup, which calls Configure; passing true to the
            // base makes it handle the WPF Application's startup, exit and dispatcher exception
            // events.
            Initialize();
        }

        /// <summary>
        /// Overrides Configure to set default simple container as singleton
        /// </summary>
        protected override void Configure()
        {
            container = new SimpleContainer();
            container.Singleton<IWindowManager, WindowManager>();
            container.Singleton<IEventAggregator, EventAggregator>();
            // The window manager and event aggregator are shared singletons, while each IShell
            // request builds a new ShellViewModel.
            container.PerRequest<IShell, ShellViewModel>();
        }

        /// <summary>
        /// Overrides GetInstance to call simple container
        /// </summary>
        /// <param name="service"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        protected override object GetInstance(Type service, string key)
        {
            return container.GetInstance(service, key);
        }

        /// <summary>
        /// Overrides GetInstance to call simple container
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return container.GetAllInstances(service);
        }

        /// <summary>
        /// Overrides the BuldUp method
        /// </summary>
        /// <param name="instance"></param>
        protected override void BuildUp(object instance)
        {
            container.BuildUp(instance);
        }

        /// <summary>
        /// Handles the startup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // Both sinks accept Verbose, but the Debug minimum drops Verbose events first. The
            // file path is relative, so log.txt goes to the current working directory with the
            // date added to the name by the daily rolling.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.Console(LogEventLevel.Verbose, "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
                .WriteTo.File("log.txt", LogEventLevel.Verbose, rollingInterval: RollingInterval.Day, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
                .CreateLogger();

            AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;

            Log.Information("Application started");

            string message;
            // The || short-circuits: when the runtime DLL check fails, the driver check is skipped
            // and message holds the first failure. Each check sets message on every path.
            if (!CheckVisualCpp2013IsPresent(out message) || 
                !CheckVelnonorDriverIsPresent(out message))
            {
                MessageBox.Show(message);
                Log.Information(message);
                Log.Information("Shutting down");
                // Shutdown with code 1 marks a failed start; returning skips showing the shell.
                Application.Shutdown(1);
                return;
            }

            DisplayRootViewFor<IShell>();
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            Log.Information("Application exit");
            // Flushes buffered log events, including those still waiting in the file sink, before
            // the process ends.
            Log.CloseAndFlush();
        }

        protected override void OnUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF's default crash, so the user sees the
            // message and the error is logged before the explicit shutdown.
            e.Handled = true;
            MessageBox.Show("An error occurred and the application will be terminated");
            Log.Error(e.Exception, "An error occurred and the application will be terminated");
            Application.Shutdown(1);
        }

        private void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            // ExceptionObject may not be an Exception, in which case ex is null and only the
            // message is logged.
            var ex = args.ExceptionObject as Exception;
            if (args.IsTerminating)
            {
                Log.Fatal(ex, "Unhandled exception");
            }
            else
            {
                Log.Fatal(ex, "Unhandled exception");
            }
        }

        private bool CheckVelnonorDriverIsPresent(out string message)
        {
            string driverPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86),
                "VELNONOR Shared",
                "VELNONORAtlServerApp5.exe");

            if (!File.Exists(driverPath))
            {
                message = "GarroDex Driver not found. Please install driver 6.2.0.26 or higher and try again.";
                return false;
            }

            var driverVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(driverPath);
            // Only product major and minor parts are compared: 5.9 and 6.1 fail, while 6.2 and 7.0
            // pass whatever the later parts are.
            if (driverVersion.ProductMajorPart < 6 ||
                (driverVersion.ProductMajorPart == 6 && driverVersion.ProductMinorPart < 2))
            {
                message = $"Found GarroDex Driver version {driverVersion.ProductVersion} " +
                    $"and this appilication needs version 6.2.0.26 or higher. Please install required " +
                    $"driver and try again.";
                return false;
            }

            message = string.Empty;
            return true;
        }

        private bool CheckVisualCpp2013IsPresent(out string message)
        {
            // Looks for msvcp120.dll where the process will load it from: the System folder for a
            // 64-bit process or on a 32-bit OS, and SystemX86 for a 32-bit process on a 64-bit OS.
            if (Environment.Is64BitOperatingSystem)
            {
                if (Environment.Is64BitProcess)
                {
                    string path = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.System), 
                        "msvcp120.dll");
                    if (!File.Exists(path))
                    {
                        message =
                            $"Microsoft Visual C++ 2013 Redistributable (x64)" +
                            $" not found. Please install and try again.";
                        return false;
                    }
                }
                else
                {
                    string path = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.SystemX86),
                        "msvcp120.dll");
                    if (!File.Exists(path))
                    {
                        message =
                            $"Microsoft Visual C++ 2013 Redistributable " +
                            $"(x86)" +
                            $" not found. Please install and try again.";
                        return false;
                    }
                }
            }
            else
            {
                string path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.System),
                    "msvcp120.dll");
                if (!File.Exists(path))
                {
                    message =
                        $"Microsoft Visual C++ 2013 Redistributable " +
                        $"(x86)" +
                        $" not found. Please install and try again.";
                    return false;
                }
            }

            message = string.Empty;
            return true;
        }
    }
}
