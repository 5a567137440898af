using VELNONOR.Serilog.Sinks.RepeatCounter;
using Serilog.Configuration;
using Serilog.Events;
using System;

namespace Serilog
{
    /// <summary>
    /// Provides extension methods for configuring the RepeatCounterSink.
    /// </summary>
    public static class LoggerConfigurationRepeatCounterExtensions
    {
        /// <summary>
        /// Specifies a repeat counter that writes an event once and then collapses consecutive equivalent events into an entry carrying the repeat count.
        /// Note that events with the same log level and rendered message, or error events with the same exception stack trace, will be considered equivalent.
        /// </summary>
        /// <param name="loggerSinkConfiguration">The logger sink configuration.</param>
        /// <param name="configure">The action invoked for configuring the repeat counter sink pipeline. Should always end with a .WriteTo method.</param>
        /// <param name="maxRepeatCount">When specified, indicates the maximum amount of repeated events allowed for a single entry</param>
        /// <returns>The logger configuration.</returns>
        public static LoggerConfiguration RepeatCounter(
            this LoggerSinkConfiguration loggerSinkConfiguration,
            Action<LoggerSinkConfiguration> configure,
            int? maxRepeatCount = null)
        {
            // A null maxRepeatCount compares false here and is allowed; 1 would turn every repeat
            // into its own entry.
            if (maxRepeatCount <= 1)
            {
                throw new ArgumentOutOfRangeException(nameof(maxRepeatCount), "Value must higher than 1 or null");
            }

            var configuration = new LoggerConfiguration();
            // Lets the inner pipeline take every level, so filtering happens before this sink and
            // in the configured sinks only.
            configuration.MinimumLevel.Is(LogEventLevel.Verbose);
            configure(configuration.WriteTo);

            // The sink owns the inner logger and disposes it on Dispose, which first writes any
            // pending repeat count.
            var sink = new RepeatCounterSink(configuration.CreateLogger(), maxRepeatCount);
            return loggerSinkConfiguration.Sink(sink, LogEventLevel.Verbose);
        }
    }
}
