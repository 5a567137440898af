/*
 * StructureMap registry that binds the workflow service interfaces to their implementations and
 * sets each one's lifetime. Transient registrations give every resolution a new object, while
 * singletons share one instance across the container. Some interfaces get several implementations,
 * and two interfaces are made to resolve to one object.
 */
using StructureMap;
using InTouch.Workflows.MediatR.CommandHandlers;
using InTouch.Workflows.Services.Configurations;
using InTouch.Workflows.Services.Files;
using InTouch.Workflows.Services.Firewall;
using InTouch.Workflows.Services.Fonts;
using InTouch.Workflows.Services.OperationManager;
using InTouch.Workflows.Services.PreRequisites.Installer;
using InTouch.Workflows.Services.PreRequisites.SetupExecutors;
using InTouch.Workflows.Services.Processes;
using InTouch.Workflows.Services.Shortcuts;
using InTouch.Workflows.Services.Update;
using InTouch.Workflows.Services.WindowsService;
using InTouch.Workflows.StateMachine;

namespace InTouch.Workflows.DependencyInjection
{
    public class WorkflowsRegistry : Registry
    {
        public WorkflowsRegistry()
        {
            // Windows Service Configurators
            For<IWindowsServiceConfigurator>().Use<TopShelfWindowsServiceConfigurator>().Transient();
            // A second Use for the same interface makes WorkerServiceConfigurator the default, and
            // TopShelfWindowsServiceConfigurator stays registered, so asking for all instances
            // yields both.
            For<IWindowsServiceConfigurator>().Use<WorkerServiceConfigurator>().Transient();
            For<IWindowsServiceConfiguratorFactory>().Use<WindowsServiceConfiguratorFactory>().Transient();
            For<IProcessLauncher>().Use<ProcessLauncher>().Transient();
            For<IPreRequisitesInstaller>().Use<PreRequisitesInstaller>().Singleton();
            For<IFilesDownloader>().Use<FilesDownloader>().Transient();
            For<IFontsDownloader>().Use<FontsDownloader>().Transient();

            // Five setup executors share one interface, and the last one,
            // NotSupportedSetupExecutor, becomes the default. Each one exposes a SetupType through
            // Type.
            For<ISetupExecutor>().Use<ExeSetupExecutor>().Transient();
            For<ISetupExecutor>().Use<MsiSetupExecutor>().Transient();
            For<ISetupExecutor>().Use<TaskSchedulerSetupExecutor>().Transient();
            For<ISetupExecutor>().Use<TaskSchedulerMsiSetupExecutor>().Transient();
            For<ISetupExecutor>().Use<NotSupportedSetupExecutor>().Transient();

            For<IShortcutCoordinator>().Use<ShortcutCoordinator>().Transient();

            For<ISetupProcessRunner>().Use<SetupProcessRunner>().Transient();
            
            // These managers are singletons, so every consumer works with the same
            // running-operations, healing and update manager instance.
            For<IManageRunningOperations>().Use<RunningOperationsManager>().Singleton();
            For<IHealingManager>().Use<HealingManager>().Singleton();
            For<IAutomaticUpdatesManager>().Use<AutomaticUpdatesManager>().Singleton();

            For<IProvideWorkflowConfigurations>().Use<WorkflowConfigurations>().Singleton();

            For<IHealingConfigurationsProvider>().Use<HealingConfigurationsProvider>().Singleton();
            // Requests for IHealingConfigurationsLoader are forwarded to the provider
            // registration, so both interfaces resolve to the one singleton and see the same
            // ServiceUpgraded value.
            Redirect<IHealingConfigurationsLoader, IHealingConfigurationsProvider>();

            For<IStateMachineFactory>().Use<StateMachineFactory>().Transient();

            For<IStateMachineExecutionResultHandler>().Use<StateMachineExecutionResultHandler>().Transient();

            For<IFirewallRuleManager>().Use<FirewallRuleManager>().Singleton();
        }
    }
}
