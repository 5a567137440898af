/*
 * Keeps one disposable client per context Guid, building it through a caller-supplied factory on
 * first request and returning that same instance afterwards. A single-count semaphore serialises
 * access to the plain dictionary, and disposing the cache disposes each stored client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Files.Sdk.Services {
    internal class ClientsCache<T> : IClientsCache<T> where T : IDisposable {
        private readonly Dictionary<Guid, T> _clients = new Dictionary<Guid, T>();
        private readonly SemaphoreSlim _manageClients = new SemaphoreSlim(initialCount: 1);
        private bool _disposed;

        public T Create(Guid context, Func<Guid, T> createNewInstance) {
            // The lookup runs under the lock, which stops two callers from creating and adding
            // the same context twice.
            T result;
            _manageClients.Wait();
            try {
                if (!_clients.TryGetValue(context, out result)) {
                    // The factory runs while the semaphore is held, so it must not call Create on
                    // this same cache: SemaphoreSlim is not reentrant, and such a call would block
                    // forever.
                    result = createNewInstance(context);
                    _clients.Add(context, result);
                }
            } finally {
                _manageClients.Release();
            }
            return result;
        }

        public void Dispose() {
            if (_disposed) return;
            _disposed = true;
            _manageClients?.Dispose();
            _clients.Keys.ToList().ForEach(context => {
                _clients[context].Dispose();
            });
            _clients.Clear();
        }
    }
}
