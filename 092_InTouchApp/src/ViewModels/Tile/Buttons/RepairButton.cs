/*
 * Defines the tile button that repairs an installed app. It shows whenever the app is installed,
 * but it is enabled only while the service runs, for apps other than InTouch itself, and while the
 * app is not marked corrupted.
 */
using VELNONOR.Presentation.Controls.Symbols;
using Flow.Reactive;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted.Table;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Operations.Commands;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace InTouch.App.ViewModels.Tile.Buttons
{
    using App = InTouch.App.Flow.Catalog.Streams.App;

    internal class RepairButton : BaseTileButton
    {
        public RepairButton(IObservable<App> appObs, IObservable<bool> isInstalled, IFlow flow) : base(appObs, isInstalled, flow)
        {
            Content = "Application_Repair";
            Icon = Symbol.Repair;
            // The InTouch app gets its own tooltip key; every other app shares the generic one.
            Tooltip = App
                .Select(app => "InTouch".Equals(app?.Name) ? "InTouch_Repair_Tooltip" : "Application_Repair_Tooltip");
            // Version {1} comes from the corrupted installation when it is a DTO.Installation, and
            // otherwise from the staged one.
            TooltipFormatter = unformatted => App
                .Select(resume => string.Format(unformatted, resume.Name, (resume.Corrupted as DTO.Installation)?.Version ?? resume.Staged?.Version));
            Available = IsInstalled;
            Enabled = ServiceRunning.CombineLatest(App, (running, resume) => running && !resume.Name.Equals("InTouch") && !resume.IsCorrupted);
            // Reads the app's current name, channel, version, commercial version and related apps
            // at the moment of execution.
            CommandFactory = () => new RepairCommand(
                    AppReactiveProperty.Value.Name,
                    AppReactiveProperty.Value.Channel,
                    AppReactiveProperty.Value.Version,
                    AppReactiveProperty.Value.CommercialVersion,
                    AppReactiveProperty.Value.RelatedApps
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
