using System;
using System.Reactive;
using Flow.Reactive.Streams;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted;

namespace Flow.Reactive
{
    /// <summary>
    /// The flow as its users see it: commands go in, public states and events come out.
    /// </summary>
    public interface IFlow
    {
        /// <summary>
        /// A nano pipeline that failed; that nano stays disconnected until Start is called again.
        /// </summary>
        IObservable<Exception> UnhandledException { get; }

        /// <summary>
        /// Connects every nano; called again, it reconnects them all while the states are kept.
        /// </summary>
        void Start();

        /// <summary>
        /// Cold: the command is sent to its handlers on subscription, which then completes.
        /// </summary>
        IObservable<Unit> Send<TCommand>(TCommand command) where TCommand : Command;

        /// <summary>
        /// The current value of a state, then each new value.
        /// </summary>
        IObservable<T> Query<T>() where T : PersistedStreamData;

        /// <summary>
        /// The events of a type from now on.
        /// </summary>
        IObservable<T> Listen<T>() where T : IStreamData;
    }
}
