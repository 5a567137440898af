/*
 * Builds the view model for one catalog tile named Name. It filters catalog updates and operation
 * history down to this tile, turns them into shared streams, and hands those to the info, buttons
 * and progress child view models. The catalog data and the latest service-side report are held in
 * BehaviorSubjects, so late subscribers get the current value. The published channel, version and
 * catalog streams are connected only after every child has subscribed, so no emission is lost.
 * Buttons are shown only while neither progress view is visible.
 */
using Flow.Reactive.ReactiveProperty;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Operations.Streams;
using InTouch.App.Services.Factories.Tile;
using InTouch.App.Services.Shell.Notifications;
using Reactive.Bindings;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System;

namespace InTouch.App.ViewModels.Tile
{
    public class TileViewModel : IDisposable
    {
        private readonly CompositeDisposable _properties;

        private bool _disposed;

        public string Name { get; }

        public TileInfoDisplayViewModel InfoDisplay { get; }
        public TileButtonsViewModel Buttons { get; }
        public TileServiceSideOperationProgressViewModel ServiceSideOperationProgress { get; }
        public TileAppSideOperationProgressViewModel AppSideOperationProgress { get; }

        public ReactiveProperty<bool> AreButtonsVisible { get; }
        public ReactiveProperty<bool> AppSideProgressVisible { get; }
        public ReactiveProperty<string> AppSideProgressMessage { get; }
        public ReactiveProperty<bool> ServerSideProgressVisible { get; }
        public ReactiveProperty<string> ServerSideProgressMessage { get; }


        public TileViewModel(
            string name,
            global::Flow.Reactive.IFlow flow,
            IPromptsManager promptsService,
            ITilePromptErrorMessageFactory promptErrorMessageFactory,
            ITilePromptErrorMessageTitleFactory promptErrorMessageTitleFactory,
            ITileErrorMessageTitleFactory errorMessageTitleFactory)
        {
            _properties = new CompositeDisposable();

            Name = name;

            // Only catalog updates whose UpdatedKeys include this tile pass, and null data is
            // dropped. Publish keeps the stream from producing until it is connected at the end of
            // the constructor.
            var catalogObs = flow.Query<Catalog>().Where(catalog => catalog.UpdatedKeys.Contains(Name))
                .Select(catalog => catalog.GetData(Name))
                .Where(data => data != null)
                .Publish();

            // Starts null, so resumeObs, which filters out nulls, waits until the first catalog
            // data arrives.
            var appObs = new BehaviorSubject<Flow.Catalog.Streams.App>(null);

            catalogObs.Subscribe(appObs.OnNext).AddToDisposables(_properties);

            var resumeObs = appObs.Where(a => a is not null);

            // StartWith seeds a Finished report with Percentage 1 and an empty Id, so the tile
            // starts idle (progress hidden, buttons shown) before any history exists.
            var serviceSideOperationSetObs = flow.Query<ServiceSideOperationsHistory>()
                .Select(history => history[Name])
                .Where(reports => reports != null)
                .Select(reports => reports.LastOrDefault())
                .Where(report => report != null)
                .StartWith(new ServiceSideOperationReport
                {
                    Name = Name,
                    Id = string.Empty,
                    Status = ServiceSideOperationStatus.Finished,
                    Percentage = 1
                });

            // The subscription below runs StartWith synchronously, so the subject already holds a
            // non-null report by the time the progress view model receives it.
            var serviceSideOperationsProgressSubject = new BehaviorSubject<ServiceSideOperationReport>(null);
            serviceSideOperationSetObs.Subscribe(r => serviceSideOperationsProgressSubject.OnNext(r)).AddToDisposables(_properties);
            var serviceSideOperationObs = serviceSideOperationsProgressSubject.Where(p => p != null);

            // While an operation is not Finished and carries a non-blank channel, that channel
            // wins; otherwise the catalog's channel is used. For example, with catalog channel
            // stable and a running update on channel beta the tile shows beta, and once the update
            // reports Finished it shows stable again.
            var channelObs =
                resumeObs.CombineLatest(serviceSideOperationObs, (resume, operation) =>
                    {
                        return operation.Status != ServiceSideOperationStatus.Finished &&
                               !string.IsNullOrWhiteSpace(operation.Channel)
                            ? operation.Channel
                            : resume.Channel;
                    })
                    .Publish();

            // Emits the catalog version each time the channel emits, so version and channel
            // refresh together.
            var versionObs = channelObs.WithLatestFrom(resumeObs, (_, resume) => resume.Version).Publish();

            InfoDisplay = new TileInfoDisplayViewModel(
                Name,
                versionObs,
                resumeObs,
                serviceSideOperationObs,
                channelObs,
                flow,
                promptsService,
                promptErrorMessageFactory,
                promptErrorMessageTitleFactory,
                errorMessageTitleFactory);
            Buttons = new TileButtonsViewModel(resumeObs, flow);
            ServiceSideOperationProgress = new TileServiceSideOperationProgressViewModel(serviceSideOperationsProgressSubject, flow);
            AppSideOperationProgress = new TileAppSideOperationProgressViewModel(Name, flow);
            // Buttons show only when both progress views are hidden.
            AreButtonsVisible = ServiceSideOperationProgress.Visible.CombineLatest(AppSideOperationProgress.Visible,
                    (serviceSideOperationProgressVisible, appSideOperationProgressVisible) =>
                        !serviceSideOperationProgressVisible && !appSideOperationProgressVisible)
                .ToReactiveProperty(_properties);

            // Connections come last, after all child view models have subscribed. catalogObs is
            // connected last because it feeds appObs and, through it, the channel and version
            // streams.
            Buttons.Connect();
            versionObs.Connect().AddToDisposables(_properties);
            channelObs.Connect().AddToDisposables(_properties);
            catalogObs.Connect().AddToDisposables(_properties);
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _properties?.Dispose();
            _disposed = true;
        }
    }
}
