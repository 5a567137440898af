/*
 * Layers two stores so that loads prefer the target and fall back to the source. A value found
 * only in the source is copied into the target on that first load, which migrates data lazily.
 * Every store writes to the target first and then to the source, so both keep the same value.
 */
using System;

namespace GarroDex.Server.ProbeManagement
{
    internal class MigrationStore<T> : IStorage<T> where T : class
    {
        private readonly IStorage<T> _source;
        private readonly IStorage<T> _target;

        public MigrationStore(IStorage<T> source, IStorage<T> target)
        {
            _source = source;
            _target = target;
        }

        public T Load(string id, Action<T> callback = null)
        {
            var value = _target.Load(id, callback);
            if (value != null)
            {
                return value;
            }

            // This runs only when the target has nothing for the id. The same callback is passed
            // to both loads.
            value = _source.Load(id, callback);
            if (value != null)
            {
                _target.Store(id, value);
            }

            return value;
        }

        public void Store(string id, T value)
        {
            _target.Store(id, value);
            _source.Store(id, value);
        }
    }
}
