using System;
using System.Collections.Generic;
using System.Linq;

namespace Flow.Reactive.Streams.Persisted
{
    /// <summary>
    /// A state that is a list of items.
    /// </summary>
    public abstract class PersistedStreamDataCollection<T> : PersistedStreamData
    {
        public List<T> Items { get; set; } = new List<T>();

        public void Add(T item) => Items.Add(item);

        public void AddRange(IEnumerable<T> items) => Items.AddRange(items);

        public void RemoveItems(Func<T, bool> predicate) => Items.RemoveAll(item => predicate(item));

        public void Clear() => Items.Clear();

        public int Count => Items.Count;

        public bool Any() => Items.Any();
    }
}
