/*
 * Wraps an SDK client for the data services API, calling its manifest, authorization, catalog,
 * licence and monitor endpoints and turning the returned contracts into the client's own models
 * through AutoMapper. GetManifest first asks for the application's plugin names through
 * GetPluginIds and then sends those names in the manifest query, so the two requests always run in
 * that order. GetCatalogFilteredByLicense derives a channel filter from the application
 * environment and, for the Release profile, drops some InTouch channels before grouping the
 * results per application. Failure handling varies by method: some throw through
 * EnsureSuccessStatusCodeAsync or a plain Exception, and others read Content directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Downloads;
using InTouch.DTO;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Requests.Queries;
using InTouch.DataServicesV2.Api.Contracts.V1.Authorizations.Responses;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Requests;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Requests.Queries;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses;
using InTouch.DataServicesV2.Api.Contracts.V1.Licenses.Responses;
using InTouch.DataServicesV2.Api.Contracts.V1.Requests.Queries;
using InTouch.DataServicesV2.Api.Sdk;
using Refit;

namespace InTouch.DataServicesClient.Client
{
    public class DataServicesClient : IDataServicesClient
    {
        private readonly IDataServicesSdkClient _clientSdk;
        private readonly ILogger _logger;
        private readonly IApplicationEnvironment _applicationEnvironment;
        private readonly IMapper _mapper;

        public DataServicesClient(IDataServicesSdkClient clientSdk, ILogger logger,
            IApplicationEnvironment applicationEnvironment, IMapper mapper)
        {
            _clientSdk = clientSdk;
            _logger = logger;
            _applicationEnvironment = applicationEnvironment;
            _mapper = mapper;
        }

        /// <summary>
        /// The mapped manifest is returned on success and null on 404; any other status is passed
        /// to EnsureSuccessStatusCodeAsync to throw, so the final return null is reached only if
        /// that call does not throw.
        /// </summary>
        public async Task<Manifest> GetManifest(string app, string version, string channel)
        {
            var pluginIds = await GetPluginIds(app, version, channel);

            var response = await _clientSdk.Manifest.GetByApplicationNameAsync(app,
                new GetAllAppManifestQuery {BuildVersion = version, ChannelName = channel, Plugins = pluginIds.ToArray()});

            if (response.IsSuccessStatusCode)
            {
                return _mapper.Map<Manifest>(response.Content);
            }

            if (response.StatusCode == HttpStatusCode.NotFound)
                return null;

            await response.EnsureSuccessStatusCodeAsync();

            return null;
        }

        public async Task<DownloadConfiguration> GetDownloadConfiguration()
        {
            ApiResponse<StorageDownloadClientConfigurationResponse> response =
                await _clientSdk.Authorization.GetFileDownloadConfigurationAsync();
            await response.EnsureSuccessStatusCodeAsync();

            return _mapper.Map<DownloadConfiguration>(response.Content);
        }

        public async Task<RemoteCatalog> GetAppsCatalog(IReadOnlyCollection<string> channels)
        {
            var response = await _clientSdk.Catalog.GetAvailableApplicationsAsync(channels.ToArray());

            await response.EnsureSuccessStatusCodeAsync();

            return _mapper.Map<RemoteCatalog>(response.Content);
        }

        public async Task<IReadOnlyCollection<string>> GetChannelsCatalog(string filter)
        {
            // When filter is not a valid AccessType name or number, TryParse leaves accessPerUser
            // at the enum's zero value and the request still goes out with it; name matching here
            // is case-sensitive.
            Enum.TryParse(filter, out AccessType accessPerUser);

            InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses.AvailableChannelsResponse response =
                (await _clientSdk.Catalog.GetAvailableChannelsAsync(accessPerUser)).Content;

            return response.Channels.ToList();
        }

        public async Task<IReadOnlyCollection<AppInfo>> GetLatestVersionsFor(
            IDictionary<string, IReadOnlyCollection<string>> applications)
        {
            // The dictionary is flattened into two parallel lists with one entry per (application,
            // channel) pair, so index i of both describes one pair: {"A": ["x","y"], "B": ["z"]}
            // gives names [A,A,B] and channels [x,y,z]. An application with no channels adds
            // nothing.
            var channels = new List<string>();
            var names = new List<string>();

            foreach (var pair in applications)
            {
                foreach (var channel in pair.Value)
                {
                    names.Add(pair.Key);
                    channels.Add(channel);
                }
            }

            var model = new GetLatestApplicationVersionsQuery
            {
                Channels = channels.ToArray(),
                ApplicationNames = names.ToArray()
            };

            var response = await _clientSdk.Manifest.GetLatestApplicationsVersionsAsync(model);
            // The content is mapped to AppWithRelatedApps first, and only name, full version and
            // channel are kept in each AppInfo.
            return _mapper.Map<List<AppWithRelatedApps>>(response.Content)
                .Select(a => new AppInfo(a.Name, a.FullVersion, a.Channel))
                .ToList();
        }

        /// <summary>
        /// This blocks until the health check finishes. The continuation turns a faulted or
        /// canceled call into false instead of an exception, so the result is true only when the
        /// call completed and returned a success status.
        /// </summary>
        public bool Monitor()
        {
            return _clientSdk.Monitor.CheckAsync()
                .ContinueWith(
                    response => response is {IsFaulted: false, IsCanceled: false} && response.Result.IsSuccessStatusCode)
                .Result;
        }

        /// <summary>
        /// A non-success status throws a plain Exception carrying the API error message, which may
        /// be null.
        /// </summary>
        public async Task<ProductLines> GetAvailableProductLines()
        {
            var response = await _clientSdk.Licenses.GetAllAsync();
            if (!response.IsSuccessStatusCode)
                throw new Exception(response.Error?.Message);

            return _mapper.Map<ProductLines>(response.Content);
        }

        public async Task<StoreCatalog> GetCatalogFilteredByLicense(IEnumerable<SalesForceLicense> licenses)
        {
            // The filter is "development" whenever InDevelopment is set, whatever the profile.
            // Otherwise it is "internal" for the Internal profile and an empty string for any
            // other profile.
            var channels = _applicationEnvironment.InDevelopment switch
            {
                true => "development",
                _ => _applicationEnvironment.Profile == InTouchProfile.Internal ? "internal" : string.Empty
            };
            _logger.Debug($"Refreshing catalog with Profile: '{_applicationEnvironment.Profile}'");
            var slmLicenses = _mapper.Map<List<SalesForceLicenseQuery>>(licenses);

            var catalogResponse = await _clientSdk.Catalog.GetAvailableApplicationsPerLicenseAsync(
                new GetAvailableApplicationsPerLicenseQuery {ChannelsFilter = channels, SalesForceLicenses = slmLicenses});
            if (!catalogResponse.IsSuccessStatusCode)
                throw new Exception(catalogResponse.Error?.Message);

            // For the Release profile, every non-InTouch entry is kept, and InTouch entries are
            // kept unless their channel is "Latest Working" or "Nightly"; && binds tighter than
            // ||. Other profiles keep every entry.
            var filteredResponse = _applicationEnvironment.Profile == InTouchProfile.Release
                ? catalogResponse.Content.Where(ap => ap.Name == "InTouch" && ap.Channel != "Latest Working" && ap.Channel != "Nightly" ||
                                                      ap.Name != "InTouch")
                : catalogResponse.Content;

            // Entries are grouped by application name, giving one StoreInfoDTO per application
            // that holds all of that application's per-channel licence entries.
            return new StoreCatalog(_mapper.Map<List<LicenseInfo>>(filteredResponse)
                .GroupBy(lv => lv.Name).Select(lv => new StoreInfoDTO
                {
                    App = lv.Key,
                    LicenseInfoPerChannel = lv.ToList()
                }).ToList());
        }

        private async Task<IReadOnlyCollection<string>> GetPluginIds(string app, string version, string channel)
        {
            var response = await _clientSdk.Manifest.GetAllAppPluginsAsync(app,
                new GetAllAppPluginsQuery {BuildVersion = version, ChannelName = channel});

            // A null Content gives an empty list, so GetManifest then sends an empty plugin array
            // instead of failing.
            return response.Content?.Select(x => x.Name).ToList() ?? new List<string>();
        }
    }
}
