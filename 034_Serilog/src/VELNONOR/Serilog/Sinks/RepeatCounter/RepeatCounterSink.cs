/*
 * Collapses runs of equivalent log events before they reach an inner Logger. Emit compares each
 * event with the last one passed on. The first event of a run is written at once, and later ones
 * only raise a counter. A copy of the run's first event, carrying RepeatMsgCount and
 * RepeatMsgElapsedTime, is written when the run ends, when the count reaches a multiple of the
 * maximum, or on Dispose. Every write goes through WriteMessage, which rebuilds the event with
 * those two properties added.
 */
using Serilog.Core;
using Serilog.Events;
using System;
using System.Linq;
using System.Diagnostics;

namespace VELNONOR.Serilog.Sinks.RepeatCounter
{
    /// <summary>
    /// Forwards events to an inner logger, passing the first of a run of equivalent events at once
    /// and later repeats only as a count entry. Emit holds a lock so concurrent calls do not race on
    /// the run state.
    /// </summary>
    internal sealed class RepeatCounterSink : ILogEventSink, IDisposable
    {

        private readonly Logger _pipeline;
        private volatile bool _disposed;
        private LogEvent _lastLogEvent;
        private Stopwatch _timer;
        private int? _maxRepeatCount;
        /// <summary>
        /// Counts the run's first event too, so a run with no repeats stays at 1.
        /// </summary>
        private int _repeatCount = 1;
        private readonly object _syncRoot = new object();

        public RepeatCounterSink(Logger pipeline, int? maxRepeatCount = null)
        {
            _maxRepeatCount = maxRepeatCount;
            _pipeline = pipeline ?? throw new ArgumentNullException(nameof(pipeline));

            _timer = new Stopwatch();
        }
        
        public void Emit(LogEvent logEvent)
        {
            lock (_syncRoot)
            {
            var equivalenteEvent = IsEquivalenteEvent(logEvent);
            if (equivalenteEvent)
            {
                _repeatCount++;
                // The count is never reset inside a run, so entries carry running totals. With a
                // maximum of 3, entries are written at 3 and at 6.
                if (_maxRepeatCount.HasValue && _repeatCount % _maxRepeatCount.Value == 0)
                {
                    WriteMessage(_lastLogEvent, overrideTimestamp: DateTimeOffset.UtcNow, repeatCount: _repeatCount, elapsedTime: _timer.ElapsedMilliseconds);
                }
            }
            else
            {
                // Writes the final total unless there were no repeats (count 1) or that exact
                // total was just written at a multiple of the maximum.
                if (HasRepeatMessageToWrite())
                {
                    WriteMessage(_lastLogEvent, overrideTimestamp: DateTimeOffset.UtcNow, repeatCount: _repeatCount, elapsedTime: _timer.ElapsedMilliseconds);
                }
                // Every new run starts at 1, whether or not the previous total was written here.
                _repeatCount = 1;

                _lastLogEvent = logEvent;
                WriteMessage(logEvent);

                // Restarted only on a new run, so the elapsed time is measured from the run's
                // first event.
                _timer.Restart();
            }
            }
        }

        private void WriteMessage(LogEvent logEvent, DateTimeOffset? overrideTimestamp = null, int repeatCount = 1, long elapsedTime = 0)
        {
            LogEventProperty repeatCountProperty;
            // The counts are bound as strings with destructuring off.
            _pipeline.BindProperty("RepeatMsgCount", repeatCount.ToString(), false, out repeatCountProperty);
            
            LogEventProperty elapsedTimeProperty;
            _pipeline.BindProperty("RepeatMsgElapsedTime", elapsedTime.ToString(), false, out elapsedTimeProperty);
            
            // Count entries are stamped with the current UTC time, while the run's first event
            // keeps its own timestamp. The original properties are copied after the two count
            // properties.
            _pipeline.Write(new LogEvent(overrideTimestamp ?? logEvent.Timestamp, logEvent.Level, logEvent.Exception, logEvent.MessageTemplate,
                new[] { repeatCountProperty, elapsedTimeProperty }.Concat(logEvent.Properties.Select(x => new LogEventProperty(x.Key, x.Value)))));
        }


        private bool IsEquivalenteEvent(LogEvent logEvent)
        {
            if (_lastLogEvent == null)
            {
                return false;
            }

            // Select the comparing method depending on the Error type
            return IsErrorEventType(logEvent) ? IsEquivalenteErrorEvent(logEvent) : IsEquivalenteNonErrorEvent(logEvent);
        }

        private static bool IsErrorEventType(LogEvent logEvent)
        {
            return logEvent.Level == LogEventLevel.Error  ||  logEvent.Level == LogEventLevel.Fatal;
        }

        private bool IsEquivalenteErrorEvent(LogEvent logEvent)
        {
            // Error and Fatal events of the same level match when both carry exceptions with equal
            // stack traces, whatever their messages. They also match when neither carries an
            // exception and their rendered texts are equal. If only one has an exception, they
            // never match.
            return _lastLogEvent.Level == logEvent.Level &&
                   (_lastLogEvent.Exception != null && logEvent.Exception != null && _lastLogEvent.Exception.StackTrace == logEvent.Exception.StackTrace ||
                    _lastLogEvent.Exception == null && logEvent.Exception == null && _lastLogEvent.RenderMessage() == logEvent.RenderMessage()); 
        }

        private bool IsEquivalenteNonErrorEvent(LogEvent logEvent)
        {
            return _lastLogEvent.Level == logEvent.Level && 
                   _lastLogEvent.MessageTemplate == logEvent.MessageTemplate &&
                    _lastLogEvent.RenderMessage() == logEvent.RenderMessage();
        }

        private bool HasRepeatMessageToWrite()
        {
            return _repeatCount > 1 && (!_maxRepeatCount.HasValue || _maxRepeatCount.HasValue && (_repeatCount % _maxRepeatCount.Value != 0));
        }

        public void Dispose()
        {
            // A second call returns here, so the pending total is written only once.
            if (_disposed) return;

            _disposed = true;
            // Writes the count for a run still open at shutdown, under the same rule as Emit.
            if (HasRepeatMessageToWrite())
            {
                WriteMessage(_lastLogEvent, overrideTimestamp: DateTimeOffset.UtcNow, repeatCount: _repeatCount, elapsedTime: _timer.ElapsedMilliseconds);
            }
            _timer.Stop();
            _timer = null;

            // The inner logger built by the extension method is owned and disposed by this sink.
            _pipeline.Dispose();
        }
    }
}
