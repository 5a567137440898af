/*
 * Command with no payload; its type alone is the message.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.App.Flow.Operations.Commands;

internal class ClearOperationRequestingCommand : Command
{
}
