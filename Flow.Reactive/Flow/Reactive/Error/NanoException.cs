using System;

namespace Flow.Reactive.Error
{
    /// <summary>
    /// Raised on IFlow.UnhandledException when the pipeline of a nano fails; the pipeline stays
    /// disconnected until the flow is started again.
    /// </summary>
    public class NanoException : Exception
    {
        public string Nano { get; }

        public NanoException(string nano, Exception inner)
            : base($"Nano '{nano}' failed: {inner.Message}", inner)
        {
            Nano = nano;
        }
    }
}
