/*
 * Configures a tile button that retries a failed installation of an app that is not installed.
 * BaseTileButton supplies the app stream, the install flag, the service and online states and the
 * latest app value. This class sets only the text keys, the icon, the availability and enabled
 * rules, and the command factory.
 */
using System;
using System.Reactive.Linq;
using VELNONOR.Presentation.Controls.Symbols;
using Flow.Reactive;
using Flow.Reactive.Streams.Ephemeral.Commands;
using InTouch.App.Flow.Operations.Commands;

namespace InTouch.App.ViewModels.Tile.Buttons
{
    internal class RetryInstallButton : BaseTileButton
    {
        public RetryInstallButton(IObservable<Flow.Catalog.Streams.App> app, IObservable<bool> isInstalled, IFlow flow)
            : base(app, isInstalled, flow)
        {
            Content = "Application_RetryInstall";
            Icon = Symbol.Redo;
            Tooltip = Observable.Return("Application_RetryInstall_Tooltip");
            // Fills {0} with the app name and {1} with the corrupted version, or the failure
            // version if there is none. If both are null, string.Format leaves that slot empty.
            TooltipFormatter = unformatted => App.Select(resume =>
                string.Format(unformatted, resume.Name, resume.Corrupted?.Version ?? resume.Failure?.Version));
            // Shown only while the app is not installed and has a current failure. The installed
            // case belongs to RetryUpdateButton.
            Available = IsInstalled.CombineLatest(App, (installed, resume) => !installed && !(resume.CurrentFailure is null));
            Enabled = ServiceRunning.CombineLatest(Online, (running, online) => running && online);
            // Reads the latest app value only when the command is created. The channel and
            // versions come from CurrentFailure, not from the Corrupted or Failure entries that
            // the tooltip uses.
            CommandFactory = () => new InstallCommand(
                AppReactiveProperty.Value.Name,
                AppReactiveProperty.Value.CurrentFailure.Channel,
                AppReactiveProperty.Value.CurrentFailure.Version,
                AppReactiveProperty.Value.CurrentFailure.CommercialVersion,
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
