/*
 * Builds the InTouch service clients on demand. The settings, catalog, installation, refresh and
 * license clients all receive one HttpClient, created when the factory is constructed. Each of
 * them except the refresh client also gets a logger resolved from the StructureMap container at
 * each call. The server client is assembled entirely from container-resolved dependencies. Every
 * generated client targets InTouchService.Host except those from GenerateInstallationClientFor,
 * which takes the host URL from its caller.
 */
using System.Net.Http;
using Velnonor.Logging;
using InTouch.Client.Clients.Catalog;
using InTouch.Client.Clients.DataServices;
using InTouch.Client.Clients.Installation;
using InTouch.Client.Clients.RefreshInTouch;
using InTouch.Client.Clients.Settings;
using InTouch.Conventions;
using InTouch.DataServicesClient.Client;
using StructureMap;

namespace InTouch.Client.Clients
{
    public class InTouchClientFactory : IInTouchClientFactory
    {
        private readonly IContainer _container;
        private readonly HttpClient _httpClient;
        
        public InTouchClientFactory(IContainer container)
        {
            _container = container;
            // Created once and handed to every HTTP-based client this instance generates, so all
            // of those clients send through the same HttpClient.
            _httpClient = new HttpClient();
        }

        public ISettingsClient GenerateSettingsClient()
        {
            return new SettingsClient(InTouchService.Host, _httpClient, _container.GetInstance<ILogger>());
        }

        public IInTouchServerClient GenerateServerClient()
        {
            return new InTouchServerClient(
                _container.GetInstance<IDataServicesClient>(),
                _container.GetInstance<IApplicationEnvironment>(),
                _container.GetInstance<ILogger>());
        }

        public ICatalogClient GenerateCatalogClient()
        {
            return new CatalogClient(InTouchService.Host, _httpClient, _container.GetInstance<ILogger>());
        }

        public IInstallationClient GenerateInstallationClient()
        {
            return GenerateInstallationClientFor(InTouchService.Host);
        }

        /// <summary>
        /// Lets a caller point installation calls at a host other than InTouchService.Host;
        /// GenerateInstallationClient delegates here with that default.
        /// </summary>
        public IInstallationClient GenerateInstallationClientFor(string hostUrl)
        {
            return new InstallationClient(hostUrl, _httpClient, _container.GetInstance<ILogger>());
        }

        public IRefreshInTouchClient GenerateRefreshInTouchClient()
        {
            return new RefreshInTouchClient(InTouchService.Host, _httpClient);
        }

        public License.ILicenseClient GenerateLicenseClient()
        {
            return new License.LicenseClient(InTouchService.Host, _httpClient, _container.GetInstance<ILogger>());
        }
    }
}
