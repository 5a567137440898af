using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Flow.Reactive.Streams;
using Flow.Reactive.Streams.Persisted;

namespace Flow.Reactive.Services.Message
{
    /// <summary>
    /// Where the values of one data type travel: the module that declared it (null when nothing
    /// declared it) and whether it is public.
    /// </summary>
    internal abstract class Channel
    {
        public string Module { get; }
        public bool Public { get; }
        public Type DataType { get; }

        protected Channel(Type dataType, string module, bool isPublic)
        {
            DataType = dataType;
            Module = module;
            Public = isPublic;
        }

        /// <summary>
        /// Readable by the flow's users (no module), by the nanos of its own module, and by the nanos
        /// of other modules when public or undeclared.
        /// </summary>
        public bool VisibleTo(string module) => module == null || Public || Module == null || Module == module;

        /// <summary>
        /// Sets a new state; only a state channel has one.
        /// </summary>
        public virtual Action ReplaceValue(object value) =>
            throw new InvalidOperationException($"'{DataType.Name}' is not a state.");
    }

    /// <summary>
    /// Commands and events: only the readers subscribed at the time receive a value.
    /// </summary>
    internal sealed class EventChannel<T> : Channel
    {
        private readonly Subject<T> _subject = new Subject<T>();

        public EventChannel(string module, bool isPublic) : base(typeof(T), module, isPublic)
        {
        }

        public IObservable<T> Values => _subject.AsObservable();

        public void Publish(T value) => _subject.OnNext(value);
    }

    /// <summary>
    /// A state: the latest value is replayed to each new reader and outlives flow restarts. A new
    /// value is current at once; its readers get it when the flow emits it.
    /// </summary>
    internal sealed class StateChannel<T> : Channel where T : PersistedStreamData
    {
        private readonly PersistedStream<T> _stream;
        private readonly BehaviorSubject<T> _subject;

        public StateChannel(PersistedStream<T> stream, string module)
            : base(typeof(T), module, stream.Public)
        {
            _stream = stream;
            Current = stream.Load();
            _subject = new BehaviorSubject<T>(Current);
        }

        public T Current { get; private set; }

        public IObservable<T> Values => _subject.AsObservable();

        public override Action ReplaceValue(object value) => Replace((T)value);

        /// <summary>
        /// Keeps the value as the current state and returns its emission.
        /// </summary>
        public Action Replace(T value)
        {
            Current = value;
            _stream.Save(value);
            return () => _subject.OnNext(value);
        }
    }
}
