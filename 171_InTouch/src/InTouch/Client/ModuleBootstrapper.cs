/*
 * Lets any container library receive the same InTouch client registrations. A subclass wraps its
 * container and implements the four RegisterSingleton and RegisterTransient primitives.
 * RegisterTypes calls them with the transient data-services, configuration and environment types,
 * plus the singleton GDPR client and client factory. RegisterTypesAndLog first adds the logger and
 * logger factory taken from the log builder, then performs the same registrations.
 */
using Velnonor.Logging;

using GDPR.Core;

using InTouch.Client.Clients;
using InTouch.Conventions;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.Configurations;
using InTouch.Logging.Configuration;

namespace InTouch.Client
{
    public abstract class ModuleBootstrapper<TContainer>
        where TContainer : class
    {
        protected readonly TContainer Container;

        protected ModuleBootstrapper(TContainer container)
        {
            Container = container;
        }

        public void RegisterTypes()
        {
            RegisterTransient<IDataServicesClient, InTouch.DataServicesClient.Client.DataServicesClient>();
            RegisterTransient<IProviderClientConfigurations, ClientConfigurations>();
            RegisterTransient<IApplicationEnvironment, ApplicationEnvironment>();
            // Unlike the service-collection extension, the GDPR client is created here, when
            // RegisterTypes runs, and registered as a ready instance.
            RegisterSingleton<IGDPRCoreClient, IGDPRCoreClient>(new GDPRCoreClientFactory().NewGDPRCoreClient());
            RegisterSingleton<IInTouchClientFactory, InTouchClientFactory>();
        }

        public void RegisterTypesAndLog(ILogBuilder logBuilder)
        {
            RegisterTransient<ILogger, ILogger>(logBuilder.DefaultLogger);
            RegisterTransient<ILoggerFactory, ILoggerFactory>(logBuilder.DefaultLoggerFactory);
            RegisterTypes();
        }

        protected abstract void RegisterSingleton<TFrom, TTo>()
            where TTo : TFrom
            where TFrom : class;

        protected abstract void RegisterSingleton<TFrom, TTo>(TTo instance) 
            where TTo : TFrom
            where TFrom : class;

        protected abstract void RegisterTransient<TFrom, TTo>()
            where TTo : TFrom
            where TFrom : class;

        protected abstract void RegisterTransient<TFrom, TTo>(TTo instance) 
            where TTo : TFrom
            where TFrom : class;
    }
}
