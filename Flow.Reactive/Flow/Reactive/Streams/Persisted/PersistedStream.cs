using System;

namespace Flow.Reactive.Streams.Persisted
{
    /// <summary>
    /// A state: the flow keeps the latest value, hands it to every new reader and keeps it when the
    /// flow is restarted. Each update is made on a copy, so readers get a new value per update.
    /// </summary>
    public abstract class PersistedStreamData : IStreamData
    {
        /// <summary>
        /// A shallow copy: collections and other objects it holds are shared with the value it was
        /// copied from; properties the update sets belong to the copy.
        /// </summary>
        internal virtual PersistedStreamData Copy() => (PersistedStreamData)MemberwiseClone();
    }

    /// <summary>
    /// Declares a state of a module and its value before any update; only a public one reaches
    /// the nanos of other modules.
    /// </summary>
    public abstract class PersistedStream<T> : IStream where T : PersistedStreamData
    {
        public abstract T InitialState { get; }

        public virtual bool Public => false;

        public Type DataType => typeof(T);

        /// <summary>
        /// The state the flow starts from.
        /// </summary>
        internal virtual T Load() => InitialState;

        /// <summary>
        /// Called after each update; a plain persisted stream keeps the state in memory only.
        /// </summary>
        internal virtual void Save(T state)
        {
        }
    }
}
