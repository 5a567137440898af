/*
 * Hands out one download client per context by delegating to a ClientsCache resolved from the
 * container. On a miss, NewInstance builds a CdnClient with a ClientContext for that Guid injected
 * as IClientContext.
 */
using System;
using StructureMap;

namespace Files.Sdk.Services {
    internal class DownloadClientsCache : ClientsCache<IDownloadClient>, IDownloadClientFactory {
        private readonly IContainer _container;
        private readonly IClientsCache<IDownloadClient> _clientsCache;

        public DownloadClientsCache(IContainer container) {
            _container = container;
            _clientsCache =container.GetInstance<IClientsCache<IDownloadClient>>();
        }

        public IDownloadClient NewInstance(Guid context) {
            return _container.With<IClientContext>(new ClientContext(context)).GetInstance<CdnClient>();
        }

        public IDownloadClient Create(Guid context) {
            return _clientsCache.Create(context, NewInstance);
        }
    }
}
