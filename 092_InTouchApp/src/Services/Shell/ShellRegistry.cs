/*
 * Configures StructureMap registrations for the shell services, three presentation services and
 * the scheduler. Each shell service is registered under its own interface and also forwarded to
 * IShellService, so it can be resolved through either type. The prompts, notification, settings,
 * jump list and restart services are transient. The window controller and system tray service are
 * singletons.
 */
using InTouch.App.Prompts;
using InTouch.App.Services.Shell.AutoUpdate;
using InTouch.App.Services.Shell.JumpLists;
using InTouch.App.Services.Shell.Notifications;
using InTouch.App.Services.Shell.Settings;
using InTouch.App.Services.Shell.SystemTray;
using InTouch.App.Flow.Tray.Nanos;
using VELNONOR.Shell.SystemTray;
using InTouch.App.Services.Validations;
using StructureMap;
using System.Reactive.Concurrency;

namespace InTouch.App.Services.Shell
{
    public class ShellRegistry : Registry
    {
        public ShellRegistry()
        {
            RegisterShellServices();
            RegisterPresentationServices();
            RegisterPresentationDependencies();
        }

        private void RegisterShellServices()
        {
            For<IPromptsManager>().Use<PromptsManager>().Transient();
            RegisterAndForwardShellService<INotificationService, NotificationService>();
            RegisterAndForwardShellService<IUserSettings, UserSettings>();
            RegisterAndForwardShellService<IJumpListController, JumpListController>();
            RegisterAndForwardShellService<IRestartController, RestartController>();
            RegisterAndForwardShellService<IWindowController, WindowController>(singleton: true);
            RegisterAndForwardShellService<ISystemTrayService, SystemTrayService>(singleton: true);
        }

        /// <summary>
        /// The singleton flag chooses between one shared instance and a new instance per
        /// resolution. Forward then makes IShellService resolve through this Interface
        /// registration, so the same lifecycle applies there too.
        /// </summary>
        private void RegisterAndForwardShellService<Interface, Implementation>(bool singleton = false)
            where Interface : class, IShellService where Implementation : Interface
        {
            if (singleton)
            {
                For<Interface>().Use<Implementation>().Singleton();
            }
            else
            {
                For<Interface>().Use<Implementation>().Transient();
            }

            Forward<Interface, IShellService>();
        }

        private void RegisterPresentationServices()
        {
            // Registered as singletons, so every consumer shares one scanner, prompt service and
            // tray options factory.
            For<IInstallShieldScanner>().Use<InstallShieldScanner>().Singleton();
            For<IPromptService>().Use<PromptService>().Singleton();
            For<ITranslatedTrayContextOptionsFactory>().Use<TranslatedTrayContextOptionsFactory>().Singleton();
        }

        /// <summary>
        /// Registers one fixed scheduler instance, so every IScheduler dependency gets
        /// TaskPoolScheduler.Default and work scheduled on it runs on task pool threads.
        /// </summary>
        private void RegisterPresentationDependencies() 
            => For<IScheduler>().Use(TaskPoolScheduler.Default);
    }
}
