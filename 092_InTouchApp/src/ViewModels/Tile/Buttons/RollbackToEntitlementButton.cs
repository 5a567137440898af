/*
 * Defines the tile button that installs the entitled build for an app whose staged build matches a
 * trial. It looks up the first entitlement for the app's current channel and the index of the
 * trial that matches the staged build. The button shows only when that entitlement's index is
 * higher than the trial's. The command installs the entitlement's own name, channel and version.
 */
using VELNONOR.Presentation.Controls.Symbols;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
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

    internal class RollbackToEntitlementButton : BaseTileButton
    {
        public RollbackToEntitlementButton(IObservable<App> app, IObservable<bool> isInstalled, IFlow flow) : base(app, isInstalled, flow)
        {
            Content = "Application_RollbackToEntitlement";
            Icon = Symbol.Document;
            Tooltip = Observable.Return("Application_RollbackToEntitlement_Tooltip");
            // This is the first entitlement listed for the current channel, or null when the
            // channel has none. It is kept as a reactive property so the command factory can read
            // its Value.
            var latestEntitlement = App
                .Select(resume => resume.Entitlements.ContainsKey(resume.Channel) ? resume.Entitlements[resume.Channel].FirstOrDefault() : null)
                .ToReactiveProperty(Properties);
            TooltipFormatter = (unformatted) => latestEntitlement
                .Select(entitlement => string.Format(
                    unformatted,
                    entitlement?.Name,
                    entitlement?.BuildVersion
                ));
            // Yields int.MaxValue, which an int entitlement index can never exceed, in four cases:
            // the channel has no entitlements, the staged build already matches an entitlement,
            // the channel has no trials, or no trial matches the staged build. Otherwise it yields
            // the matching trial's index. Example: trial index 2 with entitlement index 5 makes
            // the button available, while trial index 7 with entitlement index 5 does not.
            var latestIndexObs = App
               .Select(resume => !resume.Entitlements.ContainsKey(resume.Channel) ?
                    int.MaxValue :
                        resume.Entitlements[resume.Channel].FirstOrDefault(e => e.SalesForceProductVersion == resume.Staged?.SalesForceProductVersion) is not null ?
                            int.MaxValue :
                                !resume.Trials.ContainsKey(resume.Channel) ?
                                    int.MaxValue :
                                        resume.Trials[resume.Channel].FirstOrDefault(e => e.SalesForceProductVersion == resume.Staged?.SalesForceProductVersion)?.Index ?? int.MaxValue);

            // Fires whenever the entitlement, the index or the install state changes. It
            // emits nothing until all three have produced a value.
            Available = latestEntitlement
                .CombineLatest(latestIndexObs, IsInstalled, (entitlement, currentIndex, installed) => (entitlement, currentIndex, installed))
                .Select(payload => payload.installed && payload.entitlement is not null && payload.entitlement.Index > payload.currentIndex);

            Enabled = ServiceRunning.CombineLatest(Online, (running, online) => running && online);
            // Every argument comes from the entitlement held at the moment of execution, not from
            // the installed app.
            CommandFactory = () => new InstallCommand(
                app: latestEntitlement.Value.Name,
                channel: latestEntitlement.Value.Channel,
                version: latestEntitlement.Value.BuildVersion,
                commercialVersion: latestEntitlement.Value.CommercialVersion,
                relatedApps: latestEntitlement.Value.RelatedApps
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
