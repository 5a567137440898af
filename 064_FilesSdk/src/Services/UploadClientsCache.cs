/*
 * Hands out one StorageClient per context as the upload client by delegating to a ClientsCache
 * resolved from the container. On a miss, it builds a client with a ClientContext for that Guid
 * injected as IClientContext.
 */
using System;
using StructureMap;

namespace Files.Sdk.Services {
    internal class UploadClientsCache : ClientsCache<IUploadClient>, IUploadClientFactory {
        private readonly IContainer _container;
        private readonly IClientsCache<IUploadClient> _clientsCache;

        public UploadClientsCache(IContainer container) {
            _container = container;
            _clientsCache = container.GetInstance<IClientsCache<IUploadClient>>();
        }

        public IUploadClient NewInstance(Guid context) => _container.With<IClientContext>(new ClientContext(context))
            .GetInstance<StorageClient>();

        public IUploadClient Create(Guid context) {
            return _clientsCache.Create(context, NewInstance);
        }
    }
}
