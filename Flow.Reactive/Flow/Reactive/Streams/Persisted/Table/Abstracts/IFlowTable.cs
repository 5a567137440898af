using System;

namespace Flow.Reactive.Streams.Persisted.Table.Abstracts
{
    /// <summary>
    /// One row of a table state, followed as the table changes.
    /// </summary>
    public interface IFlowTable<TValue>
    {
        /// <summary>
        /// The row's current value, then its value after each update of the table.
        /// </summary>
        IObservable<TValue> Query();
    }
}
