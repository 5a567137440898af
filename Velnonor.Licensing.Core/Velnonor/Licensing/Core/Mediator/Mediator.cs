namespace Velnonor.Licensing.Core.Mediator
{
    /// <summary>
    /// Calls every handler registered for the request's type, in registration order, on the
    /// sender's thread. A request with no handler is dropped.
    /// </summary>
    public class Mediator : IMediator
    {
        private readonly Dictionary<Type, List<Delegate>> _handlers = [];
        private readonly object _lock = new();

        public void RegisterHandler<TRequest>(Action<TRequest> handler)
        {
            lock (_lock)
            {
                if (!_handlers.TryGetValue(typeof(TRequest), out var list))
                {
                    _handlers[typeof(TRequest)] = list = [];
                }

                list.Add(handler);
            }
        }

        public void Send<TRequest>(TRequest request)
        {
            Delegate[] handlers;
            lock (_lock)
            {
                handlers = _handlers.TryGetValue(typeof(TRequest), out var list) ? [.. list] : [];
            }

            foreach (Action<TRequest> handler in handlers)
            {
                handler(request);
            }
        }
    }
}
