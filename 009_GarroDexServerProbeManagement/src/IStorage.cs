/*
 * Generic load and store of class values keyed by a string id.
 */
using System;

namespace GarroDex.Server.ProbeManagement
{

    internal interface IStorage<T> where T : class

    {
        T Load(string id, Action<T> callback = null);
        void Store(string id, T value);
    }

}
