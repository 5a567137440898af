/*
 * Defines the data services operations a caller can use: fetching manifests, download
 * configuration, application and channel catalogs, latest versions per channel, licence product
 * lines and a licence-filtered store catalog, plus a synchronous health check that returns a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using InTouch.DTO;
using InTouch.DataServicesClient.DTOs.Downloads;
using InTouch.DataServicesClient.DTOs.Manifests;

namespace InTouch.DataServicesClient.Client
{
    public interface IDataServicesClient
    {
        Task<Manifest> GetManifest(string app, string version, string channel);
        Task<DownloadConfiguration> GetDownloadConfiguration();
        Task<RemoteCatalog> GetAppsCatalog(IReadOnlyCollection<string> channels);
        Task<IReadOnlyCollection<string>> GetChannelsCatalog(string filter);
        Task<IReadOnlyCollection<AppInfo>> GetLatestVersionsFor(IDictionary<string, IReadOnlyCollection<string>> applications);
        bool Monitor();
        Task<ProductLines> GetAvailableProductLines();
        Task<StoreCatalog> GetCatalogFilteredByLicense(IEnumerable<SalesForceLicense> licenses);
    }
}
