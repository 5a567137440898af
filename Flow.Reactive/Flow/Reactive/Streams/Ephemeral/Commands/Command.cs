namespace Flow.Reactive.Streams.Ephemeral.Commands
{
    /// <summary>
    /// A request sent into the flow and handled by the HandlerNano of its type.
    /// </summary>
    public abstract class Command : IStreamData
    {
        protected Command()
        {
        }

        /// <summary>
        /// When true, sending the command is written to the trace output.
        /// </summary>
        public virtual bool Trace => false;
    }
}
