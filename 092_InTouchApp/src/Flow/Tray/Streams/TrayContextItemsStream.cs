/*
 * Persisted stream of the translated tray context options. It starts with an empty array so
 * readers can enumerate it before any options are set.
 */
namespace InTouch.App.Flow.Tray.Streams
{
    using System.Collections.Generic;
    using global::Flow.Reactive.Streams.Persisted;
    using Nanos;

    internal class TrayContextItemsStream : PersistedStream<TrayContextItems>
    {
        public override TrayContextItems InitialState => new TrayContextItems();
    }

    internal class TrayContextItems : PersistedStreamData
    {
        public IEnumerable<TranslatedTrayContextOption> Values { get; set; } = new TranslatedTrayContextOption[0];
    }
}
