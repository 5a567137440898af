/*
 * Exposes what a catalog tile shows about one app: its version, commercial version and channel,
 * its banner, its fault state with texts, and whether its Windows service is unavailable. While a
 * progress report is not Finished, the display values switch to the figures of the running
 * operation. A shared failure stream feeds three message factories and the failure button, whose
 * Retry answer resends the operation that failed. Every subscription is held in one
 * CompositeDisposable, which Dispose releases.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Operations.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Prompts;
using InTouch.App.Services.Factories.Tile;
using InTouch.App.Services.Shell.Notifications;
using InTouch.DTO;
using InTouch.ServiceMonitor.Flow.WindowsServices.Streams;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Flow.Rx.Extensions;

namespace InTouch.App.ViewModels.Tile;

public class TileInfoDisplayViewModel : IDisposable
{
    public string Name { get; }

    public ReactiveProperty<string> Version { get; }
    
    public ReactiveProperty<string> CommercialVersion { get; }

    public ReactiveProperty<bool> IsInstalled { get; set; }

    public ReactiveProperty<System.Windows.Media.Imaging.BitmapImage> Banner { get; set; }
    
    public ReactiveProperty<string> Channel { get; }

    public ReactiveProperty<string> ChannelTranslation { get; set; }

    public ReactiveProperty<bool> IsFaulted { get; }

    public ReactiveProperty<string> FailureText { get; }
    
    public ReactiveProperty<string> PromptFailureTitleText { get; }

    public ReactiveProperty<string> PromptFailureMessageText { get; }

    public ReactiveCommand FailureButtonClick { get; }

    public ReactiveProperty<bool> ServiceUnavailable { get; }

    public ReactiveProperty<string> ServiceUnavailableText { get; }

    public ReactiveProperty<string> ServiceUnavailableDetailsText { get; }

    public ReactiveCommand ServiceUnavailableClick { get; }

    private readonly CompositeDisposable _properties = new CompositeDisposable();

    private bool _disposed;
    
    public TileInfoDisplayViewModel(
        string name,
        IObservable<string> versionObs,
        IObservable<Flow.Catalog.Streams.App> app,
        IObservable<ServiceSideOperationReport> progressObs,
        IObservable<string> channelObs,
        IFlow flow,
        IPromptsManager promptsService,
        ITilePromptErrorMessageFactory promptErrorMessageFactory,
        ITilePromptErrorMessageTitleFactory promptErrorMessageTitleFactory,
        ITileErrorMessageTitleFactory errorMessageTitleFactory)
    {
        Name = name;

        // CombineLatest emits only after both streams have produced a value. While an operation is
        // in progress, the version it carries is shown. Once its status is Finished, the app's own
        // version returns.
        Version = versionObs
            .CombineLatest(progressObs, (version, progress) => progress.Status != ServiceSideOperationStatus.Finished ? progress.Version : version)
            .ToReactiveProperty(_properties);

        CommercialVersion = app
            .CombineLatest(progressObs, (resume, progress) => progress.Status != ServiceSideOperationStatus.Finished ? progress.CommercialVersion : resume.CommercialVersion)
            .ToReactiveProperty(_properties);

        IsInstalled = app
            .Select(resume => resume.IsInstalled)
            .ToReactiveProperty(_properties);

        IsFaulted = app
            .Select(resume => resume.IsCorrupted || resume.IsFailing)
            .ToReactiveProperty(_properties);

        // Corruption takes precedence over a failing operation, and healthy states are dropped, so
        // this stream carries only fault records. RefCount shares one subscription among the
        // factories and the click handler.
        var failure = app
            .Select(resume => resume.IsCorrupted ? resume.Corrupted : resume.IsFailing ? resume.Failure : null)
            .Where(failure => failure != null)
            .Publish()
            .RefCount();

        IsInstalled = app
            .Select(resume => resume.IsInstalled)
            .ToReactiveProperty(_properties);

        FailureText = errorMessageTitleFactory
            .Create(failure)
            .ToReactiveProperty(_properties);
        
        PromptFailureTitleText = promptErrorMessageTitleFactory
            .Create(failure)
            .ToReactiveProperty(_properties);

        PromptFailureMessageText = promptErrorMessageFactory
            .Create(failure, Name)
            .ToReactiveProperty(_properties);

        FailureButtonClick = new ReactiveCommand().DisposeOn(_properties);

        // Each click takes the most recent failure, title and message; WithLatestFrom drops clicks
        // that come before all three have a value. The error prompt offers Retry and Close, and
        // only Retry goes on.
        FailureButtonClick
            .WithLatestFrom(failure, (_, failure) => failure)
            .WithLatestFrom(PromptFailureTitleText, (failure, title) => (failure, title))
            .WithLatestFrom(PromptFailureMessageText, (tuple, message) => (tuple.failure, tuple.title, message))
            .Select(tuple => (promptsService.PromptAndOpen(new Prompt(tuple.title, tuple.message, PromptType.Error, PromptOptionSet.RetryClose, PromptOption.Cancel)), tuple.failure))
            .Where(tuple => tuple.Item1 == PromptOption.Retry)
            .Select(tuple => tuple.failure)
            .ConcatSelect<OperationAttempt, Unit>(failure => failure switch
            {
                Installation { Context: OperationContext.Installation } installation => flow.Send(new InstallCommand(Name, installation.Channel, installation.Version, installation.CommercialVersion, failure.RelatedApps)),
                { Context: OperationContext.Uninstallation } => flow.Send(new UninstallCommand(Name)),
                Installation { Context: OperationContext.Repair } installation => flow.Send(new RepairCommand(Name, installation.Channel, installation.Version, installation.CommercialVersion, failure.RelatedApps)),
                Installation { Context: OperationContext.Update } installation => flow.Send(new UpdateCommand(Name, installation.Channel, installation.Version, installation.CommercialVersion, failure.RelatedApps)),
                _ => Observable.Return(Unit.Default)
            })
            .Subscribe()
            .DisposeOn(_properties);

        // Only service apps are checked against service availability; other apps report false.
        ServiceUnavailable = app
            .SwitchSelect(a => a.IsService ? IsServiceUnavailable(flow, a) : Observable.Return(false))
            .ToReactiveProperty(_properties);

        // Both texts fall back to an empty string when the translation resource is missing.
        ServiceUnavailableText = flow
            .Bind<string, Flow.Translation.Streams.Translations>(translations => translations.ResourceOrDefault("Error_Service_Unavailable", ""), _properties);

        ServiceUnavailableDetailsText = flow
            .Bind<string, Flow.Translation.Streams.Translations>(translations => translations.ResourceOrDefault("Error_Details_Service_Unavailable", ""), _properties);

        ServiceUnavailableClick = new ReactiveCommand().DisposeOn(_properties);

        // The prompt has only an Ok option, and its answer is not used.
        ServiceUnavailableClick
            .WithLatestFrom(ServiceUnavailableText, (_, title) => title)
            .WithLatestFrom(ServiceUnavailableDetailsText, (title, message) => (title, message))
            .Select(tuple => promptsService.PromptAndOpen(new Prompt(tuple.title, tuple.message, PromptType.Error, PromptOptionSet.Ok, PromptOption.Ok)))
            .Subscribe()
            .DisposeOn(_properties);

        // BitmapImage is a WPF dispatcher-bound object, so the value is delivered on the UI
        // dispatcher.
        Banner = app
            .Select(resume => resume.BannerResource)
            .ObserveOnUIDispatcher()
            .ToReactiveProperty(_properties);

        // During an unfinished operation other than an uninstallation, the operation's target
        // channel is shown. An uninstall keeps the current channel.
        Channel = channelObs
            .CombineLatest(progressObs, (channel, progress) => progress.Status != ServiceSideOperationStatus.Finished && progress.Context != OperationContext.Uninstallation ? progress.Channel : channel)
            .ToReactiveProperty(_properties);

        // The channel is mapped to a translation key. A key with no resource gives null, which is
        // filtered out, so the last found translation stays.
        ChannelTranslation = flow
            .Query<Flow.Translation.Streams.Translations>()
            .CombineLatest(channelObs, (translations, channel) => translations.Resources.ContainsKey(ChannelConventions.TranslationKey[channel]) ? translations.Resources[ChannelConventions.TranslationKey[channel]] : null)
            .Where(translation => translation != null)
            .ToReactiveProperty(_properties);
    }
    
    /// <summary>
    /// Starts at false, so the service counts as available until availability data arrives.
    /// Snapshots without this app's name are skipped, and the stored flag is negated to mean
    /// unavailable.
    /// </summary>
    private static IObservable<bool> IsServiceUnavailable(IFlow flow, Flow.Catalog.Streams.App app)
        => flow
            .Query<WindowsServicesAvailabilityByAppName>()
            .Where(x => x.ContainsKey(app.Name))
            .Select(x => !x.GetData(app.Name))
            .StartWith(false);

    public void Dispose()
    {
        // A second call returns at once.
        if (_disposed) return;

        _properties?.Dispose();

        _disposed = true;
    }
}
