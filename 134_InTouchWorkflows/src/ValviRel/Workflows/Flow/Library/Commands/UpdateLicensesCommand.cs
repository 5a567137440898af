/*
 * A command that turns on tracing by overriding Trace to return true.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.Workflows.Flow.Library.Commands
{
    public class UpdateLicensesCommand : Command
    {
        public override bool Trace => true;
    }
}
