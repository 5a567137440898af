using System.Collections.Generic;
using System.Linq;

namespace Flow.Reactive.Streams.Persisted.Table
{
    /// <summary>
    /// A state made of rows keyed by TKey.
    /// </summary>
    public abstract class TablePersistedData<TKey, TValue> : PersistedStreamData
    {
        public Dictionary<TKey, TValue> Rows { get; set; } = new Dictionary<TKey, TValue>();

        /// <summary>
        /// The copy has its own rows, so adding or removing a row leaves the previous value as it was.
        /// </summary>
        internal override PersistedStreamData Copy()
        {
            var copy = (TablePersistedData<TKey, TValue>)base.Copy();
            copy.Rows = new Dictionary<TKey, TValue>(Rows, Rows.Comparer);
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

        public void UpdateOrInsert(TKey key, TValue value) => Rows[key] = value;

        public void UpdateMultiple<TData>(IEnumerable<(TKey key, TData data)> rows) where TData : TValue
        {
            foreach (var (key, data) in rows)
            {
                Rows[key] = data;
            }
        }

        public bool Remove(TKey key) => Rows.Remove(key);

        public void Clear() => Rows.Clear();
    }
}
