/*
 * Defines the tile button that reinstalls an app's staged version after an operation left it
 * corrupted. It shows only while the app is installed and corrupted by a repair or a rollback, and
 * it is enabled while the service runs.
 */
using VELNONOR.Presentation.Controls.Symbols;
using Flow.Reactive;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted.Table;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Operations.Commands;
using InTouch.DTO;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace InTouch.App.ViewModels.Tile.Buttons
{
    using App = InTouch.App.Flow.Catalog.Streams.App;

    internal class RollbackButton : BaseTileButton
    {
        public RollbackButton(IObservable<App> app, IObservable<bool> isInstalled, IFlow flow) : base(app, isInstalled, flow)
        {
            Content = "Application_Rollback";
            Icon = Symbol.Back;
            Tooltip = Observable.Return("Application_Rollback_Tooltip");
            // The template receives the app name and the staged version, which is the version the
            // rollback returns to.
            TooltipFormatter = unformatted => App
                .Select(resume => string.Format(unformatted, resume.Name, resume.Staged?.Version));
            // Example: a repair that left the app corrupted makes this true, while corruption from
            // any other operation context keeps the button hidden.
            Available = IsInstalled.CombineLatest(App, (installed, resume) => installed && resume.IsCorrupted && (resume.Corrupted.Context == OperationContext.Repair || resume.Corrupted.Context == OperationContext.Rollback));
            Enabled = ServiceRunning.Select(running => running);
            // The rollback is sent as an install of the staged channel and version, with an empty
            // related-apps list.
            CommandFactory = () => new InstallCommand(
                    app: AppReactiveProperty.Value.Name,
                    channel: AppReactiveProperty.Value.Staged?.Channel,
                    version: AppReactiveProperty.Value.Staged?.Version,
                    commercialVersion: AppReactiveProperty.Value.Staged?.CommercialVersion,
                    relatedApps: Enumerable.Empty<string>().ToArray()
                    );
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
