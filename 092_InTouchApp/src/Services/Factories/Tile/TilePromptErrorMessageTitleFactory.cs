/*
 * Turns a stream of failed operation attempts into localized prompt titles. It re-emits whenever a
 * new attempt or a new translation set arrives, and it emits nothing until both have produced a
 * value.
 */
using Flow.Reactive;
using InTouch.App.Flow.Translation.Streams;
using InTouch.DTO;
using System;
using System.Reactive.Linq;

namespace InTouch.App.Services.Factories.Tile
{
    internal class TilePromptErrorMessageTitleFactory : ITilePromptErrorMessageTitleFactory
    {
        readonly IFlow _flow;

        public TilePromptErrorMessageTitleFactory(IFlow flow)
        {
            _flow = flow;
        }

        public IObservable<string> Create(IObservable<OperationAttempt> failure)
        {
            // The Install, Repair and Update titles are formatted with the attempt's Version, so
            // those attempts must be Installation instances. Uninstall uses a plain resource, and
            // any other context gives an empty string.
            return failure
                .CombineLatest(_flow.Query<Translations>(),
                (f, translations) => (f, translations))
                .Select(tuple => tuple.f.Context switch
                {
                    OperationContext.Install => tuple.translations.FormattedResourceOrEmpty("TilePromptErrorTitle_Install", ((Installation)tuple.f).Version),
                    OperationContext.Uninstall => tuple.translations.ResourceOrDefault("TilePromptErrorTitle_Uninstall"),
                    OperationContext.Repair => tuple.translations.FormattedResourceOrEmpty("TilePromptErrorTitle_Repair", ((Installation)tuple.f).Version),
                    OperationContext.Update => tuple.translations.FormattedResourceOrEmpty("TilePromptErrorTitle_Update", ((Installation)tuple.f).Version),
                    _ => String.Empty
                });
        }
    }
}
