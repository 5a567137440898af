/*
 * Registers the data services client, its configuration and the application environment with
 * StructureMap as transient, so each resolve builds a new object.
 */
using GDPR.Core;
using InTouch.Conventions;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.Configurations;
using StructureMap;

namespace InTouch.DataServicesClient;

public class DataServicesClientRegistry : Registry
{
    public DataServicesClientRegistry()
    {
        For<IDataServicesClient>()
            .Use<DataServicesClient.Client.DataServicesClient>()
            .Transient();
            
        For<IProviderClientConfigurations>()
            .Use<ClientConfigurations>()
            .Transient();
            
        For<IApplicationEnvironment>()
            .Use<ApplicationEnvironment>()
            .Transient();

        // The GDPR client is built once, when this registry is constructed, and that single
        // instance is handed to every resolve.
        For<IGDPRCoreClient>().Use(new GDPRCoreClientFactory().NewGDPRCoreClient());
    }
}
