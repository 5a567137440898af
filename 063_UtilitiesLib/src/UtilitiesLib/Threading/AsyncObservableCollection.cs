using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace UtilitiesLib.Threading
{
    /// <summary>
    /// Class <c>AsyncObservableCollection</c> provides a works identically to an <see cref="ObservableCollection"/> specific to data bindings in a WPF environment, but it implements an additional synchronisation context, enabling ANY thread to modify this collection safely.
    /// </summary>
    /// <typeparam name="T">Generic class.</typeparam>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// A synchronisation context; used to marshal calls from one thread to the thread where this collection was created.
        /// Enables safe data bindings to WPF without context mixing.
        /// </summary>
        private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AsyncObservableCollection()
        { }

        /// <summary>
        /// Default constructor to create a list from an enumerable.
        /// </summary>
        /// <param name="list">The source enumerable list.</param>
        public AsyncObservableCollection(IEnumerable<T> list) : base(list)
        { }

        /// <summary>
        /// Override OnCollectionChanged event so if it was raised on another thread,
        /// set this current synchronisation context.
        /// </summary>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Compares context references, so two different threads with no context both count as
            // the creating thread and raise directly. With no captured context, events are raised directly.
            if (_synchronizationContext == null || SynchronizationContext.Current == _synchronizationContext)
            {
                // Execute the CollectionChanged event on the current thread
                RaiseCollectionChanged(e);
            }
            else
            {
                // Schedules the vent to be raised on the current thread.
                // Raises the event on the creating thread
                _synchronizationContext.Send(RaiseCollectionChanged, e);
            }
        }

        /// <summary>
        /// Raises a CollectionChanged event on the current thread.
        /// </summary>
        /// <param name="param">Event arguments cast from an <see cref="OnCollectionChanged(NotifyCollectionChangedEventArgs e)"/> method call.</param>
        private void RaiseCollectionChanged(object param)
        {
            // We are in the creating thread, change the value of the CollectionChanged field
            base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);
        }

        /// <summary>
        /// (See <see cref="OnCollectionChanged(NotifyCollectionChangedEventArgs e)"/> but this is for changes to the properties of the underlying collection so the UI updates correctly.)
        /// </summary>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Same marshalling as for collection changes, so Count and indexer notifications reach
            // bindings on the creating thread.
            if (_synchronizationContext == null || SynchronizationContext.Current == _synchronizationContext)
            {
                // Execute the PropertyChanged event on the current thread
                RaisePropertyChanged(e);
            }
            else
            {
                // Schedules the event to be raised on the current thread.
                // Raises the event on the creating thread
                _synchronizationContext.Send(RaisePropertyChanged, e);
            }
        }

        /// <summary>
        /// Raises a property changed event on the current thread.
        /// </summary>
        /// <param name="param">Event arguments cast from an <see cref="OnPropertyChanged(PropertyChangedEventArgs e)"/> method call.</param>
        private void RaisePropertyChanged(object param)
        {
            // We are in the creating thread, raise the PropertyChanged event
            base.OnPropertyChanged((PropertyChangedEventArgs)param);
        }
    }
}
