/*
 * Attaching scans assemblies: stream types become declarations keyed by their data type, and nano
 * types are recorded to be built later through the factory delegate. Start replaces the previous
 * subscriptions, refreshes the middlewares, builds any missing nanos and subscribes each in
 * connection order; failures go to UnhandledException. Reads and writes use one channel per data
 * type, created on first use and checked against the module that asks. Writes pass the
 * middlewares, then queue an emission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Flow.Reactive.Error;
using Flow.Reactive.Middleware.Logging;
using Flow.Reactive.Services;
using Flow.Reactive.Services.Message;
using Flow.Reactive.Streams;
using Flow.Reactive.Streams.Ephemeral;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Middleware;
using Flow.Reactive.Streams.Persisted;

namespace Flow.Reactive
{
    /// <summary>
    /// The flow of one container. A module is a name and an assembly: the streams and nanos of that
    /// assembly whose namespace holds the name belong to it. Every update and every sent value
    /// passes one gate, so nanos see them one at a time and in order.
    /// </summary>
    public sealed class ReactiveFlow : IFlow
    {
        private readonly Func<Type, object> _createNano;
        private readonly Func<IEnumerable<IMiddleware>> _middlewares;
        private readonly object _gate = new object();
        /// <summary>
        /// Keyed by data type. A second stream declaring the same data type overwrites the first
        /// entry.
        /// </summary>
        private readonly Dictionary<Type, (string module, IStream stream)> _declarations = new Dictionary<Type, (string, IStream)>();
        /// <summary>
        /// Channels are never removed or rebuilt, so Start keeps every state and its readers.
        /// </summary>
        private readonly Dictionary<Type, Channel> _channels = new Dictionary<Type, Channel>();
        private readonly List<(string module, Type type)> _nanoTypes = new List<(string, Type)>();
        /// <summary>
        /// Nanos are only ever added; Start reuses the same instances.
        /// </summary>
        private readonly List<Nano> _nanos = new List<Nano>();
        private readonly Subject<Exception> _unhandled = new Subject<Exception>();
        /// <summary>
        /// Stays empty until Start, so values published before it pass through unchanged.
        /// </summary>
        private IReadOnlyList<IMiddleware> _activeMiddlewares = Array.Empty<IMiddleware>();
        private readonly Queue<Action> _emissions = new Queue<Action>();
        private bool _emitting;
        /// <summary>
        /// Null until the first Start; Started depends on it.
        /// </summary>
        private CompositeDisposable _connections;

        /// <param name="createNano">builds a nano of the given type with its dependencies</param>
        /// <param name="middlewares">the middlewares applied once the flow starts</param>
        public ReactiveFlow(Func<Type, object> createNano, Func<IEnumerable<IMiddleware>> middlewares)
        {
            _createNano = createNano;
            _middlewares = middlewares;
        }

        public bool Started => _connections != null;

        public IObservable<Exception> UnhandledException => _unhandled.AsObservable();

        /// <summary>
        /// Adds modules; when the flow already runs, their nanos are connected at once.
        /// </summary>
        public void Attach(params (string module, Assembly assembly)[] modules)
        {
            var added = new List<(string, Type)>();
            lock (_gate)
            {
                foreach (var (module, assembly) in modules)
                {
                    foreach (var type in LoadableTypes(assembly).Where(t => t.IsClass && !t.IsAbstract && InModule(t.Namespace, module)))
                    {
                        // A stream type is matched through its existing instance and a nano type
                        // through the recorded list, so attaching the same assembly twice adds
                        // nothing.
                        if (_declarations.Values.Any(d => d.stream.GetType() == type) || _nanoTypes.Any(n => n.type == type))
                        {
                            continue;
                        }

                        if (typeof(IStream).IsAssignableFrom(type))
                        {
                            // nonPublic allows a private parameterless constructor; a stream type
                            // without one makes this call throw.
                            var stream = (IStream)Activator.CreateInstance(type, nonPublic: true);
                            _declarations[stream.DataType] = (module, stream);
                        }
                        else if (typeof(Nano).IsAssignableFrom(type))
                        {
                            _nanoTypes.Add((module, type));
                            added.Add((module, type));
                        }
                    }
                }
            }

            // Only new nano types are connected here. Before Start they are left for Start, which
            // builds them because _nanos then has fewer entries than _nanoTypes.
            lock (_gate)
            {
                if (Started)
                {
                    foreach (var nano in Create(added).OrderBy(ConnectionOrder))
                    {
                        Connect(nano, _connections);
                    }
                }
            }
        }

        public void Start()
        {
            lock (_gate)
            {
                // The new composite is installed before the old one is disposed, so _connections
                // stays non-null once started, and the old pipelines end before any nano
                // reconnects.
                var connections = new CompositeDisposable();
                var previous = _connections;
                _connections = connections;
                previous?.Dispose();

                _activeMiddlewares = _middlewares().ToList();
                // A recorded type counts as built when some nano has exactly that runtime type.
                if (_nanos.Count < _nanoTypes.Count)
                {
                    Create(_nanoTypes.Where(n => _nanos.All(nano => nano.GetType() != n.type)).ToList());
                }

                foreach (var nano in _nanos.OrderBy(ConnectionOrder).ToList())
                {
                    Connect(nano, connections);
                }
            }
        }

        /// <summary>
        /// Defer means nothing is sent until subscription, and each subscription sends again:
        /// subscribing twice publishes the command twice.
        /// </summary>
        public IObservable<Unit> Send<TCommand>(TCommand command) where TCommand : Command =>
            Observable.Defer(() =>
            {
                CommandTracer.Sent(command);
                // A null module can see every channel.
                Publish(null, command);
                return Observable.Return(Unit.Default);
            });

        public IObservable<T> Query<T>() where T : PersistedStreamData => QueryFrom<T>(null);

        public IObservable<T> Listen<T>() where T : IStreamData => ListenFrom<T>(null);

        /// <summary>
        /// Inside Defer, an undeclared or hidden state reaches the subscriber as OnError rather
        /// than being thrown by this call.
        /// </summary>
        internal IObservable<T> QueryFrom<T>(string module) where T : PersistedStreamData =>
            Observable.Defer(() => Visible(State<T>(), module).Values);

        internal IObservable<T> ListenFrom<T>(string module) =>
            Observable.Defer(() => Visible(Events<T>(), module).Values);

        /// <summary>
        /// The current value of a state, for a nano that pairs it with another value.
        /// </summary>
        internal T Current<T>(string module) where T : PersistedStreamData
        {
            lock (_gate)
            {
                return Visible(State<T>(), module).Current;
            }
        }

        /// <summary>
        /// Changes a copy of the state and hands it to the readers as the new state.
        /// </summary>
        internal void Update<T>(string module, Action<T> update) where T : PersistedStreamData
        {
            lock (_gate)
            {
                var channel = Visible(State<T>(), module);
                // The update works on the value returned by Copy, not on Current itself.
                var state = (T)channel.Current.Copy();
                update(state);
                // Replace makes the value current and saves it at once; only the delivery to
                // readers is queued.
                Emit(channel.Replace(Intercept(state)));
            }
        }

        /// <summary>
        /// Sends a command or an event; a value of a declared state replaces that state.
        /// </summary>
        internal void Publish<T>(string module, T value)
        {
            lock (_gate)
            {
                value = Intercept(value);
                // The choice depends on the static type T: a persisted type that no stream
                // declares is sent as an event.
                if (typeof(PersistedStreamData).IsAssignableFrom(typeof(T)) && _declarations.ContainsKey(typeof(T)))
                {
                    Emit(Visible(Channel(typeof(T)), module).ReplaceValue(value));
                    return;
                }

                var events = Visible(Events<T>(), module);
                Emit(() => events.Publish(value));
            }
        }

        /// <summary>
        /// Emissions run one after the other: one made while another is delivered waits for it to
        /// end, so every reader sees the values in the order they were made.
        /// </summary>
        private void Emit(Action emission)
        {
            // The lock is reentrant, so a reader that publishes while handling a value lands here
            // on the same thread. Its emission is queued and runs after the current one, in the
            // outer loop.
            _emissions.Enqueue(emission);
            if (_emitting)
            {
                return;
            }

            // A reader that throws does not hold back the emissions queued after it; the first
            // error goes back to the caller once all are delivered.
            _emitting = true;
            Exception failure = null;
            while (_emissions.Count > 0)
            {
                try
                {
                    _emissions.Dequeue()();
                }
                catch (Exception e)
                {
                    // Only the first error is kept; later ones are dropped.
                    failure ??= e;
                }
            }

            _emitting = false;
            if (failure != null)
            {
                // Rethrows with the original stack trace.
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        private T Intercept<T>(T value)
        {
            // Only stream data passes the middlewares, each receiving the previous one's result in
            // list order; a result that is not a T fails the cast.
            if (value is IStreamData)
            {
                foreach (var middleware in _activeMiddlewares)
                {
                    value = (T)(object)middleware.Intercept((IStreamData)value);
                }
            }

            return value;
        }

        private StateChannel<T> State<T>() where T : PersistedStreamData
        {
            lock (_gate)
            {
                if (!_declarations.ContainsKey(typeof(T)))
                {
                    throw new InvalidOperationException($"No persisted stream declares '{typeof(T).Name}' in the attached modules.");
                }

                return (StateChannel<T>)Channel(typeof(T));
            }
        }

        private EventChannel<T> Events<T>()
        {
            lock (_gate)
            {
                if (!_channels.TryGetValue(typeof(T), out var channel))
                {
                    // A declared type takes its module and the stream's Public flag. An undeclared
                    // one gets no module, which makes it visible to every module.
                    var declared = _declarations.TryGetValue(typeof(T), out var declaration);
                    channel = new EventChannel<T>(declared ? declaration.module : null, declared && declaration.stream.Public);
                    _channels[typeof(T)] = channel;
                }

                return (EventChannel<T>)channel;
            }
        }

        private Channel Channel(Type dataType)
        {
            if (!_channels.TryGetValue(dataType, out var channel))
            {
                // Only reached for declared types. The StateChannel constructor loads the stored
                // value.
                var (module, stream) = _declarations[dataType];
                channel = (Channel)Activator.CreateInstance(typeof(StateChannel<>).MakeGenericType(dataType), stream, module);
                _channels[dataType] = channel;
            }

            return channel;
        }

        private static TChannel Visible<TChannel>(TChannel channel, string module) where TChannel : Channel =>
            channel.VisibleTo(module)
                ? channel
                : throw new InvalidOperationException($"'{channel.DataType.Name}' is internal to the module '{channel.Module}'.");

        private List<Nano> Create(IReadOnlyCollection<(string module, Type type)> nanoTypes)
        {
            var created = new List<Nano>();
            foreach (var (module, type) in nanoTypes)
            {
                // The factory's result must be a Nano. Attach gives it this flow and its module
                // before it is connected.
                var nano = (Nano)_createNano(type);
                nano.Attach(this, module);
                created.Add(nano);
            }

            // Added before returning, so a later Start does not build them again.
            _nanos.AddRange(created);
            return created;
        }

        private void Connect(Nano nano, CompositeDisposable connections)
        {
            try
            {
                // Completion is ignored. An error is wrapped with the nano's type name, and that
                // subscription ends until the next Start.
                connections.Add(nano.Connect().Subscribe(
                    _ => { },
                    e => _unhandled.OnNext(new NanoException(nano.GetType().Name, e))));
            }
            catch (Exception e)
            {
                // A nano that throws while connecting is reported the same way, and the nanos
                // after it still connect.
                _unhandled.OnNext(new NanoException(nano.GetType().Name, e));
            }
        }

        /// <summary>
        /// Triggers connect last, so the nanos that react to what they start are listening.
        /// </summary>
        private static (bool, int) ConnectionOrder(Nano nano) => (nano.IsTrigger, nano.Order);

        /// <summary>
        /// For module "Cart", the namespaces "Cart", "Cart.Nanos", "App.Cart" and "App.Cart.Nanos"
        /// match; "App.Carts" and "Cartography" do not.
        /// </summary>
        private static bool InModule(string ns, string module) =>
            ns != null && (ns == module || ns.StartsWith(module + ".") || ns.EndsWith("." + module) || ns.Contains("." + module + "."));

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that failed to load are null in e.Types and are dropped, so the rest of
                // the assembly still attaches.
                return e.Types.Where(t => t != null);
            }
        }
    }
}
