/*
 * Defines a tile button that issues an UninstallCommand. It is available when the app is installed
 * or has a recorded corruption or failure, so a broken install still shows the button. It is
 * enabled while the service runs, except for the app named "InTouch". The tooltip key changes for
 * "InTouch", and the app name is filled into the chosen text.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using InTouch.App.Flow.Catalog.Streams;
using Flow.Reactive;
using Flow.Reactive.Streams;
using Flow.Reactive.Streams.Ephemeral.Commands;
using InTouch.App.Flow.Operations.Commands;
using VELNONOR.Presentation.Controls.Symbols;

namespace InTouch.App.ViewModels.Tile.Buttons
{
    using App = InTouch.App.Flow.Catalog.Streams.App;

    internal class UninstallButton : BaseTileButton
    {
        public UninstallButton(IObservable<App> appObs, IObservable<bool> isInstalled, IFlow flow) : base(appObs, isInstalled, flow)
        {
            Content = "Application_Uninstall";
            Icon = Symbol.Uninstall;

            // The null-conditional means a null app picks the generic tooltip key.
            Tooltip = App.Select(app => "InTouch".Equals(app?.Name) ? 
                            "InTouch_Uninstall_Tooltip" : 
                            "Application_Uninstall_Tooltip");
            TooltipFormatter = unformatted => App.Select(resume => string.Format(unformatted, resume.Name));

            // Any one of the three conditions is enough. For example, an uninstalled app with a
            // non-null Failure still shows the button.
            Available = IsInstalled.CombineLatest(App, (installed, resume) => installed || resume.Corrupted != null || resume.Failure != null);
            // The name check is ordinal and case-sensitive, so the button stays disabled only for
            // exactly "InTouch".
            Enabled = ServiceRunning.CombineLatest(App, (running, resume) => running && !resume.Name.Equals("InTouch"));
            CommandFactory = () => new UninstallCommand(AppReactiveProperty.Value.Name);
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
