/*
 * Turns a stream of failed operation attempts into a stream of localized tile error titles. The
 * attempt's operation context picks the translation key, and the text is read from the current
 * translations.
 */
using System;
using System.Reactive.Linq;
using InTouch.App.Flow.Translation.Streams;
using InTouch.DTO;

namespace InTouch.App.Services.Factories.Tile
{
    internal class TileErrorMessageTitleFactory : ITileErrorMessageTitleFactory
    {
        private readonly global::Flow.Reactive.IFlow _flow;

        public TileErrorMessageTitleFactory(global::Flow.Reactive.IFlow flow)
        {
            _flow = flow;
        }

        public IObservable<string> Create(IObservable<OperationAttempt> failure)
        {
            // CombineLatest emits only after both a failure and a Translations value have arrived,
            // then again on either, so a later translation change re-titles the last failure; e.g.
            // a Repair failure reads key TileError_Repair, and any context other than the four
            // listed gives an empty string.
            return failure
                   .CombineLatest(_flow.Query<Translations>(), (f, translations) => (f, translations))
                   .Select(tuple => tuple.f.Context switch
                                    {
                                        OperationContext.Install => tuple.translations.ResourceOrDefault("TileError_Install"),
                                        OperationContext.Uninstall => tuple.translations.ResourceOrDefault("TileError_Uninstall"),
                                        OperationContext.Repair => tuple.translations.ResourceOrDefault("TileError_Repair"),
                                        OperationContext.Update => tuple.translations.ResourceOrDefault("TileError_Update"),
                                        _ => string.Empty
                                    });
        }
    }
}
