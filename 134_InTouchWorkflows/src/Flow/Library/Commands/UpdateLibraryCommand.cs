/*
 * Empty command that turns tracing on by returning true from Trace.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.Workflows.Flow.Library.Commands
{
    public class UpdateLibraryCommand : Command
    {
        public override bool Trace => true;
    }
}
