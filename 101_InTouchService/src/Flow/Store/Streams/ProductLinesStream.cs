/*
 * Event stream from the ephemeral stream library that carries AvailableProductLines values.
 */
using Flow.Reactive.Streams.Ephemeral;

namespace InTouch.Service.Flow.Store.Streams;

internal class ProductLinesStream : EventsStream<AvailableProductLines>
{
}
