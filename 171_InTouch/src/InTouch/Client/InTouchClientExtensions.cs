/*
 * Registers the InTouch client dependencies in a Microsoft.Extensions.DependencyInjection
 * collection. It adds three transient services, a singleton GDPR client created by its factory on
 * first resolution, and the client factory as a singleton, so all resolutions share its single
 * HttpClient.
 */
using GDPR.Core;
using InTouch.Client.Clients;
using InTouch.Conventions;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.Configurations;
using Microsoft.Extensions.DependencyInjection;

namespace InTouch.Client
{
    public static class InTouchClientExtensions
    {
        public static IServiceCollection AddInTouchClient(this IServiceCollection services)
        {
            services.AddTransient<IDataServicesClient, InTouch.DataServicesClient.Client.DataServicesClient>();
            services.AddTransient<IProviderClientConfigurations, ClientConfigurations>();
            services.AddTransient<IApplicationEnvironment, ApplicationEnvironment>();
            services.AddSingleton<IGDPRCoreClient>(_ => new GDPRCoreClientFactory().NewGDPRCoreClient());
            services.AddSingleton<IInTouchClientFactory, InTouchClientFactory>();
            return services;
        }
    }
}
