/*
 * Defines the tile button that restarts the Windows service belonging to an app. It shows only for
 * installed service apps whose availability entry reads false, and once shown it is always
 * enabled.
 */
using VELNONOR.Presentation.Controls.Symbols;
using Flow.Reactive;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted.Table;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Operations.Commands;
using InTouch.ServiceMonitor.Flow.WindowsServices.Streams;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace InTouch.App.ViewModels.Tile.Buttons
{
    using App = InTouch.App.Flow.Catalog.Streams.App;

    internal class RestartServiceButton : BaseTileButton
    {
        public RestartServiceButton(IObservable<App> app, IObservable<bool> isInstalled, IFlow flow) : base(app, isInstalled, flow)
        {
            Content = "Application_ServiceRestart";
            Icon = Symbol.Refresh;
            Tooltip = Observable.Return("Application_ServiceRestart_Tooltip");
            TooltipFormatter = unformatted => App
                .Select(resume => string.Format(unformatted, resume.Name));
            // Visibility is rebuilt only when IsService changes. The inner stream keeps the app it
            // captured at that moment, and Switch drops the previous inner stream.
            var isService = App.Select(resume => resume.IsService).DistinctUntilChanged();
            Available = isService
                .WithLatestFrom(App, (_, resume) => resume)
                .Select(resume => resume.IsService ? IsRestartAvailable(resume, flow) : Observable.Return(false))
                .Switch();

            // This is constant true, so executability follows visibility exactly.
            Enabled = Observable.Return(true);
            // Passes the staged installation's properties, read when the button is pressed.
            CommandFactory = () => new RestartServiceCommand(
                AppReactiveProperty.Value.Name,
                AppReactiveProperty.Value.Staged.Properties
                );
        }

        /// <summary>
        /// Entries for other apps are ignored, and the value is negated, so a false entry makes the
        /// restart available. StartWith(false) lets the result emit as soon as IsInstalled does,
        /// before any entry for this app arrives.
        /// </summary>
        private IObservable<bool> IsRestartAvailable(App app, IFlow flow)
        {
            return flow.Query<WindowsServicesAvailabilityByAppName>()
                .Where(x => x.ContainsKey(app.Name))
                .Select(x => !x.GetData(app.Name))
                .StartWith(false)
                .CombineLatest(IsInstalled, (isNotRunning, installed) => installed && isNotRunning);
        }

        protected override string Content { get; }
        public override Symbol Icon { get; }
        protected override IObservable<string> Tooltip { get; }
        protected override Func<string, IObservable<string>> TooltipFormatter { get; }
        protected override IObservable<bool> Available { get; }
        protected override Func<Command> CommandFactory { get; }
        protected override IObservable<bool> Enabled { get; }
    }
}
