using InTouch.Configurations.Client.Clients;
using InTouch.Configurations.Client.Services.Configurations;
using InTouch.Conventions;
using InTouch.SymlinksManagement.Services;

namespace InTouch.Configurations.Client
{
    /// <summary>
    /// Bootstrapper for container agnostic operations
    /// </summary>
    public abstract class ModuleBootstrapper<TContainer> where TContainer : class
    {
        /// <summary>
        /// Exposed so subclass Register methods act on the container passed in.
        /// </summary>
        protected readonly TContainer Container;

        protected ModuleBootstrapper(TContainer container)
        {
            Container = container;
        }

        /// <summary>
        /// Implementations define how to register interfaces and their implementations as singletons with a specific DI - Container
        /// </summary>
        protected abstract void RegisterSingleton<TFrom, TTo>() where TFrom : class where TTo : TFrom;

        /// <summary>
        /// Implementations define how to register interfaces and their implementations as transient with a specific DI - Container
        /// </summary>
        protected abstract void RegisterTransient<TFrom, TTo>(TTo instance) where TFrom : class where TTo : TFrom;

        /// <summary>
        /// Handles registration of dependencies to the provided container instance.
        /// Container agnostic.
        /// </summary>
        public void RegisterTypes()
        {
            // Clients themselves are not registered here. They come from the factory registered
            // below.
            RegisterSingleton<IProvideInTouchFolderContext, InstalledInTouchFolderContext>();
            RegisterSingleton<ISymbolicLink, SymbolicLink>();
            // Singleton matters here: the provider's lock is per instance, so one shared instance
            // keeps in-process reads and writes from interleaving.
            RegisterSingleton<IGlobalSettingsProvider, GlobalSettingsProvider>();
            RegisterSingleton<IInTouchConfigurationsClientFactory, InTouchConfigurationsClientFactory>();
            RegisterSingleton<IApplicationEnvironment, ApplicationEnvironment>();
        }
    }
}
