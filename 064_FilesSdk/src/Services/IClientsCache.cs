/*
 * Hands out disposable per-context instances through a factory callback; itself disposable.
 */
using System;

namespace Files.Sdk.Services
{
    internal interface IClientsCache<T> : IDisposable where T : IDisposable
    {
        T Create(Guid context, Func<Guid, T> createNewInstance);
    }
}
