using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Flow.Reactive.Streams.Persisted.Table
{
    /// <summary>
    /// A state made of rows keyed by TKey. The rows are shared by the values the updates make, so
    /// a value read earlier sees the rows as they are now; each value has its own UpdatedKeys.
    /// </summary>
    public abstract class TablePersistedData<TKey, TValue> : PersistedStreamData
    {
        public ConcurrentDictionary<TKey, TValue> Rows { get; set; } = new ConcurrentDictionary<TKey, TValue>();

        private HashSet<TKey> _updatedKeys = new HashSet<TKey>();

        /// <summary>
        /// The keys inserted, changed or removed by the update that made this value.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyCollection<TKey> UpdatedKeys => _updatedKeys;

        internal override PersistedStreamData Copy()
        {
            var copy = (TablePersistedData<TKey, TValue>)base.Copy();
            copy._updatedKeys = new HashSet<TKey>(Rows.Comparer);
            return copy;
        }

        /// <summary>
        /// The row under the key, or the default value when there is none.
        /// </summary>
        public TValue GetData(TKey key) => Rows.TryGetValue(key, out var value) ? value : default;

        public bool TryGetData(TKey key, out TValue value) => Rows.TryGetValue(key, out value);

        public bool ContainsKey(TKey key) => Rows.ContainsKey(key);

        public IReadOnlyCollection<TKey> GetAllKeys() => Rows.Keys.ToList();

        public IReadOnlyCollection<TValue> GetAllData() => Rows.Values.ToList();

        public void UpdateOrInsert(TKey key, TValue value)
        {
            Rows[key] = value;
            _updatedKeys.Add(key);
        }

        public void UpdateMultiple<TData>(IEnumerable<(TKey key, TData data)> rows) where TData : TValue
        {
            foreach (var (key, data) in rows)
            {
                UpdateOrInsert(key, data);
            }
        }

        public bool Remove(TKey key)
        {
            _updatedKeys.Add(key);
            return Rows.TryRemove(key, out _);
        }

        public void Clear()
        {
            _updatedKeys.UnionWith(Rows.Keys);
            Rows.Clear();
        }
    }
}
