/*
 * Defines a tile button that issues a ChangeChannelCommand. It is available when the app is
 * installed, is either not corrupted or corrupted in the Installing or Verifying context, and
 * offers more than one version. It is enabled while both ServiceRunning and Online are true. The
 * tooltip fills the app name into a resource string.
 */
using VELNONOR.Presentation.Controls.Symbols;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Presentation.MainPage.Commands;
using Flow.Reactive;
using Flow.Reactive.Streams.Ephemeral.Commands;
using InTouch.DTO;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace InTouch.App.ViewModels.Tile.Buttons
{
    using App = InTouch.App.Flow.Catalog.Streams.App;

    internal class SwitchButton : BaseTileButton
    {
        public SwitchButton(IObservable<App> app, IObservable<bool> isInstalled, IFlow flow) : base(app, isInstalled, flow)
        {
            Content = "Application_SwitchChannel";
            Icon = Symbol.SwitchChannel;
            Tooltip = Observable.Return("Application_SwitchChannel_Tooltip"); ;
            // Re-formats whenever App emits, putting the app's name into placeholder {0}.
            TooltipFormatter = unformatted => App.Select(resume => string.Format(unformatted, resume.Name));

            Available =
                IsInstalled.CombineLatest(App, (installed, resume) =>
                {
                    if (installed && (!resume.IsCorrupted || resume.Corrupted.Context == OperationContext.Installing || resume.Corrupted.Context == OperationContext.Verifying))
                    {
                        // With two version keys this returns true, and with one it returns false.
                        // If AvailableVersions is null, the lifted comparison gives false.
                        return resume.AvailableVersions?.Keys.Count() > 1;
                    }
                    return false;
                });

            Enabled = ServiceRunning.CombineLatest(Online, (running, online) => running && online);

            // Reads the app's current value when the command is created, not the value at
            // construction time.
            CommandFactory = () => new ChangeChannelCommand(AppReactiveProperty.Value.Name, selectGDPR: false);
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
