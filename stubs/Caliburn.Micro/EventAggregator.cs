// Stand-in for Caliburn.Micro 3.x IEventAggregator/EventAggregator: subscribers implement
// IHandle<T> (or IHandleWithTask<T>) and receive each published message of a matching type,
// on the UI thread when published that way. Subscribers are held weakly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    public interface IHandle
    {
    }

    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    public interface IHandleWithTask<TMessage> : IHandle
    {
        Task Handle(TMessage message);
    }

    /// <summary>
    /// Caliburn.Micro's interface also declares HandlerExistsFor, which this stub leaves out.
    /// </summary>
    public interface IEventAggregator
    {
        void Subscribe(object subscriber);

        void Unsubscribe(object subscriber);

        void Publish(object message, Action<System.Action> marshal);
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly List<WeakReference> _subscribers = new List<WeakReference>();

        /// <summary>
        /// A null subscriber is not rejected in this stub, whereas Caliburn.Micro throws
        /// ArgumentNullException.
        /// </summary>
        public virtual void Subscribe(object subscriber)
        {
            lock (_subscribers)
            {
                if (_subscribers.All(x => x.Target != subscriber))
                {
                    _subscribers.Add(new WeakReference(subscriber));
                }
            }
        }

        public virtual void Unsubscribe(object subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(x => x.Target == null || x.Target == subscriber);
            }
        }

        public virtual void Publish(object message, Action<System.Action> marshal)
        {
            object[] subscribers;
            lock (_subscribers)
            {
                _subscribers.RemoveAll(x => x.Target == null);
                subscribers = _subscribers.Select(x => x.Target).Where(x => x != null).ToArray();
            }

            marshal(() =>
            {
                foreach (var subscriber in subscribers)
                {
                    Deliver(subscriber, message);
                }
            });
        }

        internal static Task Deliver(object subscriber, object message)
        {
            var tasks = new List<Task>();
            foreach (var handlerInterface in subscriber.GetType().GetInterfaces().Where(x => x.IsGenericType))
            {
                var definition = handlerInterface.GetGenericTypeDefinition();
                if ((definition == typeof(IHandle<>) || definition == typeof(IHandleWithTask<>)) &&
                    handlerInterface.GetGenericArguments()[0].IsInstanceOfType(message))
                {
                    var result = handlerInterface.GetMethod("Handle").Invoke(subscriber, new[] { message });
                    if (result is Task task)
                    {
                        tasks.Add(task);
                    }
                }
            }

            return Task.WhenAll(tasks);
        }
    }

    public static class EventAggregatorExtensions
    {
        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
        }

        /// <summary>
        /// Publishes on the UI thread; the task completes when the handlers' tasks have.
        /// </summary>
        public static Task PublishOnUIThreadAsync(this IEventAggregator eventAggregator, object message)
        {
            var completion = new TaskCompletionSource<bool>();
            eventAggregator.Publish(message, action =>
            {
                try
                {
                    Execute.OnUIThread(action);
                    completion.SetResult(true);
                }
                catch (Exception exception)
                {
                    completion.SetException(exception);
                }
            });
            return completion.Task;
        }
    }
}
