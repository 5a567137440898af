using System;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Streams;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted;

namespace Flow.Reactive.Services
{
    /// <summary>
    /// A small piece of a module: Connect builds its pipeline from the flow's streams; the flow
    /// subscribes to it when it starts.
    /// </summary>
    public abstract class Nano
    {
        internal ReactiveFlow Flow { get; private set; }
        internal string Module { get; private set; }

        /// <summary>
        /// Nanos connect by ascending order, triggers after all the others.
        /// </summary>
        protected internal virtual int Order => 0;

        internal virtual bool IsTrigger => false;

        internal void Attach(ReactiveFlow flow, string module)
        {
            Flow = flow;
            Module = module;
        }

        public abstract IObservable<Unit> Connect();

        internal IObservable<T> StateOf<T>() where T : PersistedStreamData => Flow.QueryFrom<T>(Module);

        internal IObservable<T> EventsOf<T>() => Flow.ListenFrom<T>(Module);

        /// <summary>
        /// Each value paired with the state as it is when the value arrives.
        /// </summary>
        internal IObservable<(TValue, TState)> WithState<TValue, TState>(IObservable<TValue> values) where TState : PersistedStreamData =>
            values.Select(value => (value, Flow.Current<TState>(Module)));
    }

    /// <summary>
    /// Starts work from a source outside the flow (a timer, a message, the start itself).
    /// </summary>
    public abstract class TriggerNano<T> : Nano
    {
        protected abstract IObservable<T> Trigger { get; }

        internal override bool IsTrigger => true;

        protected IObservable<(T, TQuery)> TriggerWithQuery<TQuery>() where TQuery : PersistedStreamData =>
            WithState<T, TQuery>(Trigger);
    }

    /// <summary>
    /// Handles the commands of one type sent into the flow.
    /// </summary>
    public abstract class HandlerNano<TCommand> : Nano where TCommand : Command
    {
        protected IObservable<TCommand> Handle => EventsOf<TCommand>();

        protected IObservable<(TCommand command, TQuery query)> HandleAndQuery<TQuery>() where TQuery : PersistedStreamData =>
            WithState<TCommand, TQuery>(Handle);
    }

    /// <summary>
    /// Follows a state: its current value, then each new one.
    /// </summary>
    public abstract class QueryNano<T> : Nano where T : PersistedStreamData
    {
        protected IObservable<T> Query => StateOf<T>();

        /// <summary>
        /// Each new value of the state with the other state as it is then.
        /// </summary>
        protected IObservable<(T, TQuery)> QueryWithQuery<TQuery>() where TQuery : PersistedStreamData =>
            WithState<T, TQuery>(Query);

        /// <summary>
        /// Emits when either state changes.
        /// </summary>
        protected IObservable<(T, TQuery)> QueryAndCombineQuery<TQuery>() where TQuery : PersistedStreamData =>
            Query.CombineLatest(StateOf<TQuery>(), (value, other) => (value, other));
    }

    /// <summary>
    /// Reacts to the events of one type.
    /// </summary>
    public abstract class EventListenerNano<T> : Nano where T : IStreamData
    {
        protected IObservable<T> Listen => EventsOf<T>();

        /// <summary>
        /// Each event with the state as it is then.
        /// </summary>
        protected IObservable<(T, TQuery)> ListenAndQuery<TQuery>() where TQuery : PersistedStreamData =>
            WithState<T, TQuery>(Listen);

        /// <summary>
        /// Emits on each event and on each change of the state once both have a value.
        /// </summary>
        protected IObservable<(T, TQuery)> ListenAndCombineQuery<TQuery>() where TQuery : PersistedStreamData =>
            Listen.CombineLatest(StateOf<TQuery>(), (value, state) => (value, state));
    }
}
