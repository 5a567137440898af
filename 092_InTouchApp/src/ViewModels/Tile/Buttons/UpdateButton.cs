/*
 * Defines a tile button that issues an UpdateBuildVersionCommand. It is available when the app is
 * installed, is not corrupted or was corrupted in the Acquiring context, has an entitlement, and
 * the entitled build differs from the staged version. It is enabled while ServiceRunning and
 * Online are both true. The command copies the entitlement's fields and the related apps from the
 * app's current value.
 */
using System;
using System.Reactive.Linq;
using VELNONOR.Presentation.Controls.Symbols;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Presentation.MainPage.Commands;
using Flow.Reactive;
using Flow.Reactive.Streams.Ephemeral.Commands;
using InTouch.DTO;

namespace InTouch.App.ViewModels.Tile.Buttons
{
    using App = InTouch.App.Flow.Catalog.Streams.App;

    internal class UpdateButton : BaseTileButton
    {
        public UpdateButton(IObservable<App> app, IObservable<bool> isInstalled, IFlow flow) : base(app, isInstalled, flow)
        {
            Content = "Application_Update";
            Icon = Symbol.Update;

            Tooltip = Observable.Return("Application_Update_Tooltip");
            // Fills {0} with the app name and {1} with the entitled build version. The build
            // version is null when there is no entitlement.
            TooltipFormatter = unformatted => App.Select(resume => string.Format(unformatted, resume.Name, resume.Entitlement?.BuildVersion));

            // If Staged is null, Staged?.Version is null, so any non-null BuildVersion counts as
            // different and the button shows. Equal versions hide it.
            Available = IsInstalled.CombineLatest(App, (installed, resume) =>
                installed && (!resume.IsCorrupted || resume.IsCorrupted && resume.Corrupted.Context == OperationContext.Acquiring)
                && resume.Entitlement != null && resume.Entitlement?.BuildVersion != resume.Staged?.Version);

            Enabled = ServiceRunning.CombineLatest(Online, (running, online) => running && online);

            // Each entitlement field is read from AppReactiveProperty.Value when the button is
            // pressed.
            CommandFactory = () => new UpdateBuildVersionCommand(
                    AppReactiveProperty.Value.Name,
                    AppReactiveProperty.Value.Entitlement.Channel,
                    AppReactiveProperty.Value.Entitlement.BuildVersion,
                    AppReactiveProperty.Value.Entitlement.CommercialVersion,
                    AppReactiveProperty.Value.Entitlement.SalesForceProductVersion,
                    AppReactiveProperty.Value.Entitlement.Status,
                    AppReactiveProperty.Value.RelatedApps);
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
