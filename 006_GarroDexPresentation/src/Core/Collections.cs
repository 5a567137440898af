/*
 * Two ObservableCollection variants for bound lists. RangeObservableCollection writes a batch
 * straight into the inner Items list, then raises Count, indexer and Reset notifications once, so
 * the views redraw once per batch instead of once per item. ObservableCircularBuffer trims from
 * the front through the ordinary RemoveAt and Add, so every drop and add is notified on its own.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace GarroDex.Presentation.Core.Collections
{
    /// <summary>
    /// Observable collection that adds or replaces many items with one reset notification.
    /// </summary>
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        public RangeObservableCollection()
        {
        }

        public RangeObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                // Items.Add skips the per-item CollectionChanged that Add would raise; RaiseReset
                // reports the whole batch afterwards.
                Items.Add(item);
            }

            // Raised even when items is empty.
            RaiseReset();
        }

        public void ClearAndAddRange(IEnumerable<T> items)
        {
            Items.Clear();
            AddRange(items);
        }

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            // "Item[]" is the property name WPF bindings use for the indexer.
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Observable collection of at most Capacity items: enqueueing onto a full buffer drops the
    /// oldest item.
    /// </summary>
    public class ObservableCircularBuffer<T> : ObservableCollection<T>
    {
        public ObservableCircularBuffer(int capacity)
        {
            Capacity = capacity;
        }

        public int Capacity { get; }

        public void Enqueue(T item)
        {
            // With capacity 3 and [a,b,c], enqueueing d removes a, giving [b,c,d]; with capacity 0
            // or below, the loop empties the buffer and the item is still added, so it holds one
            // item.
            while (Count >= Capacity && Count > 0)
            {
                RemoveAt(0);
            }

            Add(item);
        }
    }
}
