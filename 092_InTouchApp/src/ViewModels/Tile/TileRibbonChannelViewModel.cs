/*
 * Exposes the channel shown on an app tile's ribbon and its localized label. Both are built from
 * reactive streams and released together on Dispose.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using InTouch.App.Flow.Operations.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.DTO;
using InTouch.IPC.DTOs.OperationEvents;
using Reactive.Bindings;

namespace InTouch.App.ViewModels.Tile
{
    public class TileRibbonChannelViewModel : IDisposable
    {
        private bool _disposed;

        public ReactiveProperty<string> Channel { get; }

        public ReactiveProperty<string> ChannelTranslation { get; set; }

        private readonly CompositeDisposable _properties = new CompositeDisposable();

        public TileRibbonChannelViewModel(IObservable<string> channelObs, IObservable<OperationReport> progressObs, IFlow flow)
        {
            // While an operation is unfinished and is not an uninstall, the ribbon shows that
            // operation's channel. Once it finishes, or during an uninstall, it falls back to the
            // app's own channel.
            Channel = channelObs
                .CombineLatest(progressObs, (channel, progress) =>
                    progress.Status != OperationStatus.Finished && progress.Context != OperationContext.Uninstall
                        ? progress.Channel
                        : channel)
                .ToReactiveProperty(_properties);

            // The label translates the app's channel from channelObs, not the operation channel
            // that Channel may be showing. If a translation set has no entry for the key, nothing
            // is emitted, so the previous label stays.
            ChannelTranslation = flow.Query<Translations>()
                .CombineLatest(channelObs, (translations, channel) =>
                    translations.Resources.ContainsKey(ChannelConventions.TranslationKey[channel])
                        ? translations.Resources[ChannelConventions.TranslationKey[channel]]
                        : null)
                .Where(translation => translation != null)
                .ToReactiveProperty(_properties);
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
