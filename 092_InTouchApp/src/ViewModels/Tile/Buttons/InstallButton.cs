/*
 * Defines the tile button that installs an app that is not yet installed. It shows while the app
 * is uninstalled and can be pressed only while the service runs and the server is reachable.
 */
using VELNONOR.Presentation.Controls.Symbols;
using Flow.Reactive;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted.Table;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Presentation.MainPage.Commands;
using System;
using System.Reactive.Linq;

namespace InTouch.App.ViewModels.Tile.Buttons
{
    using App = InTouch.App.Flow.Catalog.Streams.App;

    internal class InstallButton : BaseTileButton
    {
        public InstallButton(IObservable<App> app, IObservable<bool> isInstalled, IFlow flow) : base(app, isInstalled, flow)
        {
            Content = "Application_Install";
            Icon = Symbol.Download;
            Tooltip = Observable.Return("Application_Install_Tooltip");
            // The template gets the app name as {0} and the entitlement build version as {1},
            // which formats as empty when there is no entitlement.
            TooltipFormatter = unformatted => App
                .Select(resume => string.Format(unformatted, resume.Name, resume.Entitlement?.BuildVersion));
            // The app stream is combined only so that visibility waits for the first app value;
            // the app itself is ignored.
            Available = App.CombineLatest(IsInstalled, (resume, installed) => !installed);
            Enabled = ServiceRunning.CombineLatest(Online, (running, online) => running && online);
            // The install operation is sent as a channel change named after the current app, asking for usage-data consent.
            CommandFactory = () => new ChangeChannelCommand(AppReactiveProperty.Value.Name, selectGDPR: true);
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
