using System;

namespace Flow.Reactive.Streams.Ephemeral
{
    /// <summary>
    /// An event: delivered to the listeners connected at the time and not kept.
    /// </summary>
    public abstract class StreamData : IStreamData
    {
        /// <summary>
        /// A short text naming the event, for names and log lines; the type name unless the event
        /// adds to it.
        /// </summary>
        public virtual string ShortFormat => GetType().Name;
    }

    /// <summary>
    /// Declares an event stream of a module; only a public one reaches the nanos of other modules.
    /// </summary>
    public abstract class EventsStream<T> : IStream where T : IStreamData
    {
        public virtual bool Public => false;

        public Type DataType => typeof(T);
    }
}
