/*
 * Formats each Serilog event into text, prefixes it with a fixed root string and writes it to
 * System.Diagnostics.Trace, choosing the Trace call by the event's level. Emit takes a lock around
 * both formatting and writing, so each event is formatted and written in one step. Dispose only
 * flushes the Trace listeners.
 */
using System;
using System.IO;
using System.Diagnostics;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;

namespace VELNONOR.Serilog.Sinks.Trace.Sinks
{
    public class TraceSink : ILogEventSink, IDisposable
    {
        private readonly object _syncRoot = new object();
        private readonly ITextFormatter _formatter;
        /// <summary>
        /// Prepended to every message and separated from the formatted text by " : ".
        /// </summary>
        private readonly string _traceRoot;

        public TraceSink(ITextFormatter formatter, string traceRoot)
        {
            _formatter = formatter;
            _traceRoot = traceRoot;
        }

        /// <summary>
        ///     Emit the provided log event to the sink.
        /// </summary>
        /// <param name="logEvent" >The log event to write.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="logEvent"/> is <code>null</code></exception>
        public void Emit(LogEvent logEvent)
        {
            if (logEvent == null) throw new ArgumentNullException(nameof(logEvent));

            lock (_syncRoot)
            {
                string output;

                using (var sr = new StringWriter())
                {
                    _formatter.Format(logEvent, sr);
                    // Trim drops surrounding whitespace, such as a formatter's trailing newline;
                    // root "App" with formatted "hello\n" gives "App : hello".
                    output = _traceRoot + " : " + sr.ToString().Trim();
                }

                switch (logEvent.Level)
                {
                    case LogEventLevel.Fatal:
                    case LogEventLevel.Error:
                        System.Diagnostics.Trace.TraceError(output);
                        break;
                    case LogEventLevel.Warning:
                        System.Diagnostics.Trace.TraceWarning(output);
                        break;
                    case LogEventLevel.Information:
                        System.Diagnostics.Trace.TraceInformation(output);
                        break;
                    // Verbose, Debug and any other level go to plain WriteLine, which carries no
                    // severity.
                    case LogEventLevel.Verbose:
                    case LogEventLevel.Debug:
                    default:
                        System.Diagnostics.Trace.WriteLine(output);
                        break;
                }
            }
        }

        public void Dispose()
        {
            // Flushes the listeners' buffered output without closing them.
            System.Diagnostics.Trace.Flush();
        }
    }
}
