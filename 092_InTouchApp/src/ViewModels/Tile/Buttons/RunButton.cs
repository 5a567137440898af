/*
 * Defines the tile button that launches an installed app that is not a service, using the
 * executable and arguments the app describes.
 */
using VELNONOR.Presentation.Controls.Symbols;
using Flow.Reactive;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted.Table;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Operations.Commands;
using InTouch.DTO;
using System;
using System.Reactive.Linq;

namespace InTouch.App.ViewModels.Tile.Buttons
{
    using App = InTouch.App.Flow.Catalog.Streams.App;

    internal class RunButton : BaseTileButton
    {
        public RunButton(IObservable<App> app, IObservable<bool> isInstalled, IFlow flow) : base(app, isInstalled, flow)
        {
            Content = "Application_Run";
            Icon = Symbol.Play;
            Tooltip = Observable.Return("Application_Run_Tooltip");
            // The template receives the app name and the staged version.
            TooltipFormatter = unformatted => App
                .Select(resume => string.Format(unformatted, resume.Name, resume.Staged?.Version));
            Available = App.CombineLatest(IsInstalled, (resume, installed) => installed && !resume.IsService);
            // Enabled needs a staged installation and either no corruption or a corruption whose
            // context is None. A corruption from any other context blocks launching.
            Enabled = App.Select(resume =>
            resume.Staged != null &&
                (!resume.IsCorrupted || resume.Corrupted.Context == OperationContext.None));
            // Reads the app's name, version, executable and arguments when the button is pressed.
            CommandFactory = () => new RunCommand(AppReactiveProperty.Value.Name, AppReactiveProperty.Value.Version, AppReactiveProperty.Value.Exe, AppReactiveProperty.Value.ExeArgs);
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
