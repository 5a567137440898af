using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted;
using Reactive.Bindings;

namespace Flow.Reactive.ReactiveProperty
{
    /// <summary>
    /// View-model properties and commands bound to the flow; each is disposed with the given
    /// composite.
    /// </summary>
    public static class ReactivePropertyExtensions
    {
        /// <summary>
        /// A property that follows a value selected from a state.
        /// </summary>
        public static ReactiveProperty<TResult> Bind<TResult, TData>(this IFlow flow, Func<TData, TResult> selector, CompositeDisposable disposables)
            where TData : PersistedStreamData =>
            flow.Query<TData>().Select(selector).ToReactiveProperty(disposables);

        /// <summary>
        /// A command that sends the flow command made from its parameter each time it executes.
        /// </summary>
        public static ReactiveCommand BindCommand<TCommand>(this IFlow flow, Func<object, TCommand> selector, CompositeDisposable disposables)
            where TCommand : Command
        {
            var command = new ReactiveCommand();
            disposables.Add(command);
            disposables.Add(command.Subscribe(parameter => flow.Send(selector(parameter)).Subscribe()));
            return command;
        }

        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source, CompositeDisposable disposables)
        {
            var property = source.ToReactiveProperty(mode: ReactivePropertyMode.Default);
            disposables.Add(property);
            return property;
        }
    }
}
