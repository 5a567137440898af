using System;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted.Table;
using Flow.Reactive.Streams.Persisted.Table.Abstracts;

namespace Flow.Reactive.Extensions
{
    public static class FlowExtensions
    {
        /// <summary>
        /// Sends one command per source value; completes when the source does.
        /// </summary>
        public static IObservable<Unit> SendCommand<TSource, TCommand>(this IFlow flow, IObservable<TSource> source, Func<TSource, TCommand> selector)
            where TCommand : Command =>
            source.Select(value => flow.Send(selector(value))).Concat();

        /// <summary>
        /// Follows the row under the key in a public table state.
        /// </summary>
        public static IFlowTable<TValue> CreateFlowTable<TData, TKey, TValue>(this IFlow flow, TKey key)
            where TData : TablePersistedData<TKey, TValue> =>
            new FlowTable<TValue>(flow.Query<TData>().Select(table => table.GetData(key)));

        private sealed class FlowTable<TValue> : IFlowTable<TValue>
        {
            private readonly IObservable<TValue> _rows;

            public FlowTable(IObservable<TValue> rows) => _rows = rows;

            public IObservable<TValue> Query() => _rows;
        }
    }
}
