/*
 * Builds the view-model for one action button on an app tile from reactive streams. The
 * constructor wires what every button shares: the current app, and a throttled InTouch status
 * split into online and service-running flags. A subclass constructor then fills in the abstract
 * members. Connect, called after that, turns them into visibility, executability, translated text
 * and a command that sends a new flow command on each execution. All subscriptions go into one bag
 * that Dispose releases.
 */
using VELNONOR.Presentation.Controls.Symbols;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted.Table;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Status.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.ServiceMonitor.Flow.WindowsServices.Streams;
using Reactive.Bindings;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace InTouch.App.ViewModels.Tile.Buttons
{
    using App = InTouch.App.Flow.Catalog.Streams.App;

    public abstract class BaseTileButton : IDisposable
    {
        private bool _disposed;
        /// <summary>
        /// Each subclass sets these. Content and Tooltip are translation keys, TooltipFormatter
        /// turns a translated template into text, Available drives visibility, and Enabled only
        /// matters while the button is available.
        /// </summary>
        protected abstract string Content { get; }
        public abstract Symbol Icon { get; }
        protected abstract IObservable<string> Tooltip { get; }
        protected abstract Func<string, IObservable<string>> TooltipFormatter { get; }
        protected abstract IObservable<bool> Available { get; }
        protected abstract Func<Command> CommandFactory { get; }
        protected abstract IObservable<bool> Enabled { get; }

        protected readonly CompositeDisposable Properties = new();

        protected IObservable<App> App { get; }
        protected ReactiveProperty<App> AppReactiveProperty { get; }
        protected IFlow Flow { get; }
        protected IObservable<bool> IsInstalled { get; set; }
        protected IObservable<bool> Online { get; set; }
        protected IObservable<bool> ServiceRunning { get; set; }

        public ReactiveProperty<string> TranslatedContent { get; private set; }
        public ReactiveProperty<string> TranslatedTooltip { get; private set; }
        public ReactiveProperty<bool> CanExecute { get; private set; }
        public ReactiveCommand Command { get; private set; }
        public ReactiveProperty<bool> Visible { get; private set; }

        protected BaseTileButton(IObservable<App> app, IObservable<bool> isInstalled, IFlow flow)
        {
            AppReactiveProperty = app.ToReactiveProperty(Properties);
            App = app;
            Flow = flow;
            IsInstalled = isInstalled;

            // Status changes are emitted only after half a second with no newer one. The shared
            // connection lets both flags below run off a single subscription.
            var intouch = flow.Bind<InTouchStatus, InTouchState>(intouch => intouch.Status, Properties)
                .Throttle(TimeSpan.FromSeconds(.5))
                .Publish()
                .RefCount();
            Online = intouch.Select(state => state != InTouchStatus.ServerDown);
            ServiceRunning = intouch.Select(state => state != InTouchStatus.ServiceDown);
        }

        /// <summary>
        /// Abstract members are still null while the base constructor runs, so the outputs are
        /// built here instead. Until Connect runs, every public output property stays null.
        /// </summary>
        public void Connect()
        {
            // A button that is not available is never executable, whatever Enabled reports. Each
            // new Available value drops the previous inner stream and switches at once.
            CanExecute = Available
                .SwitchSelect(available => available ? Enabled : Observable.Return(false))
                .ToReactiveProperty(Properties);

            Command = CanExecute
               .ToReactiveCommand()
               .AddToDisposables(Properties);

            Visible = Available
                .ToReactiveProperty(Properties);

            var translations = Flow.Query<Translations>()
                .Throttle(TimeSpan.FromSeconds(.5))
                .Publish()
                .RefCount();

            // A missing translation falls back to the raw key, so the button shows its key rather
            // than nothing.
            TranslatedContent = translations
                .Select(translations => translations.Resources.ContainsKey(Content) ? translations.Resources[Content] : Content)
                .ToReactiveProperty(Properties);

            // Tooltip keys with no translation are filtered out, so the property keeps its last
            // value. Each translated template goes to the formatter, and only the newest formatted
            // stream is followed.
            TranslatedTooltip = translations
                .CombineLatest(Tooltip, (translations, tooltip) => (translations, tooltip))
                .Where(tuple => tuple.translations.Resources.ContainsKey(tuple.tooltip))
                .Select(tuple => TooltipFormatter(tuple.translations.Resources[tuple.tooltip]))
                .SwitchSelect(tooltip => tooltip)
                .ToReactiveProperty(Properties);

            // Each execution builds a new command from the state current at that moment and sends
            // it through the flow.
            Command
                .Select(_ => CommandFactory())
                .ConcatSelect(cmd => Flow.Send(cmd))
                .Subscribe(_ => { })
                .AddToDisposables(Properties);

            Visible.Subscribe(_ => { });
        }

        #region IDisposable

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                Properties?.Dispose();
            }
            _disposed = true;
        }

        #endregion
    }
}
