/*
 * Public persisted stream of Translations, starting with an empty Resources dictionary until
 * Translator fills it.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Translation.Streams;

class TranslationsStream : PersistedStream<Translations> {
  public override bool Public =>
    true;

  public override Translations InitialState =>
    new();
}
