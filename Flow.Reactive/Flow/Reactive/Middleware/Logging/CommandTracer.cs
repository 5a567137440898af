using Flow.Reactive.Streams.Ephemeral.Commands;

namespace Flow.Reactive.Middleware.Logging
{
    /// <summary>
    /// Writes each sent command whose Trace is true to the trace output.
    /// </summary>
    internal static class CommandTracer
    {
        public static void Sent(Command command)
        {
            if (command.Trace)
            {
                System.Diagnostics.Trace.WriteLine($"Flow command sent: {command.GetType().Name}");
            }
        }
    }
}
