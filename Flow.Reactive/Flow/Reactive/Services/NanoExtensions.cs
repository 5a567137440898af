using System;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted;

namespace Flow.Reactive.Services
{
    /// <summary>
    /// The steps a nano writes with: change a state, send an event or a command, read a state.
    /// The nano passed in tells the flow which module asks.
    /// </summary>
    public static class NanoExtensions
    {
        /// <summary>
        /// Changes the state with each value.
        /// </summary>
        public static IObservable<Unit> Update<TSource, TState>(this IObservable<TSource> source, Nano notifier, Action<TSource, TState> action)
            where TState : PersistedStreamData =>
            source.Select(value =>
            {
                notifier.Flow.Update<TState>(notifier.Module, state => action(value, state));
                return Unit.Default;
            });

        /// <summary>
        /// Changes the state with each value and passes the value on.
        /// </summary>
        public static IObservable<TSource> UpdateAnd<TSource, TState>(this IObservable<TSource> source, Nano notifier, Action<TSource, TState> action)
            where TState : PersistedStreamData =>
            source.Select(value =>
            {
                notifier.Flow.Update<TState>(notifier.Module, state => action(value, state));
                return value;
            });

        /// <summary>
        /// Sends the event made from each value (or sets the state, for a state's data type).
        /// </summary>
        public static IObservable<Unit> Notify<TSource, TEvent>(this IObservable<TSource> source, Nano notifier, Func<TSource, TEvent> selector) =>
            source.Select(value =>
            {
                notifier.Flow.Publish(notifier.Module, selector(value));
                return Unit.Default;
            });

        /// <summary>
        /// Sends the command made from each value.
        /// </summary>
        public static IObservable<Unit> SendCommand<TSource, TCommand>(this IObservable<TSource> source, Nano notifier, Func<TSource, TCommand> selector)
            where TCommand : Command =>
            source.Select(value => notifier.Flow.Send(selector(value))).Concat();

        /// <summary>
        /// Each value paired with the state as it is when the value arrives.
        /// </summary>
        public static IObservable<(TSource, TState)> AndQuery<TSource, TState>(this IObservable<TSource> source, Nano notifier)
            where TState : PersistedStreamData =>
            notifier.WithState<TSource, TState>(source);

        /// <summary>
        /// Runs the action on each value; the end of a pipeline that only has side effects.
        /// </summary>
        public static IObservable<Unit> PerformAction<TSource>(this IObservable<TSource> source, Action<TSource> action) =>
            source.Select(value =>
            {
                action(value);
                return Unit.Default;
            });

        /// <summary>
        /// Writes a line per value to the trace output, tagged with its source.
        /// </summary>
        public static IObservable<TSource> Trace<TSource>(this IObservable<TSource> source, Func<TSource, string> message, string tag) =>
            source.Do(value => System.Diagnostics.Trace.WriteLine($"[{tag}] {message(value)}"));
    }
}
