/*
 * Tests four pieces of the logging library: DefaultLogger writing through an IDebugLogger, the
 * static Log facade over a Serilog factory, the RepeatCounter wrapper that merges repeated events,
 * and TraceSink. Three collecting doubles keep events, debug lines and trace output in memory, so
 * each test asserts on exactly what was emitted. Tests that change process-wide state (the static
 * Log factory, Trace.Listeners) restore it in a finally block.
 */
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;
using System.Diagnostics;
using VELNONOR.Logging.SeriLog;
using VELNONOR.Serilog.Sinks.Trace.Sinks;
using Velnonor.Logging;
using ILogger = Velnonor.Logging.ILogger;
using Log = Velnonor.Logging.Log;
using Xunit;

namespace Foundation.Tests
{
    // One class, so the tests that set the static Log factory or trace listeners do not run side by side.
    public class LoggingTests
    {
        /// <summary>
        /// Keeps every event in the order it arrives, so tests can index events and read their
        /// properties.
        /// </summary>
        private sealed class CollectingSink : ILogEventSink
        {
            public List<LogEvent> Events { get; } = new List<LogEvent>();
            public void Emit(LogEvent logEvent) => Events.Add(logEvent);
        }

        private sealed class CollectingDebugLogger : IDebugLogger
        {
            public List<string> Lines { get; } = new List<string>();
            public void WriteLine(string message) => Lines.Add(message);
        }

        /// <summary>
        /// Both Write and WriteLine are overridden, so output is captured whichever one the sink
        /// calls; each call becomes one entry.
        /// </summary>
        private sealed class CollectingTraceListener : TraceListener
        {
            public List<string> Lines { get; } = new List<string>();
            public override void Write(string message) => Lines.Add(message);
            public override void WriteLine(string message) => Lines.Add(message);
        }

        [Fact]
        public void DefaultLogger_writes_level_and_context_and_masks_the_user_name()
        {
            var debug = new CollectingDebugLogger();
            // The type given here appears in the line as its full name.
            ILogger logger = new DefaultLogger(debug, typeof(LoggingTests));

            // The message holds the real user name; the assert shows that the logger replaces it
            // with <user>.
            logger.Info($"profile of {Environment.UserName} loaded");

            var line = Assert.Single(debug.Lines);
            Assert.Contains("[Info] Foundation.Tests.LoggingTests - profile of <user> loaded", line);
        }

        [Fact]
        public void Log_through_the_Serilog_factory_maps_levels_and_adds_category()
        {
            var sink = new CollectingSink();
            var config = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(sink);
            using (var factory = new SerilogLoggerFactory(config))
            {
                // Installs the factory in the static Log; the finally below calls Initialize with
                // null even if a log call throws, before the factory is disposed.
                Log.Initialize(factory, true);
                try
                {
                    // Warn and Info map to Serilog's Warning and Information, as asserted below;
                    // the Type gives its full name as SourceContext and the string is used as it
                    // is.
                    Log.For(typeof(LoggingTests)).Warn("Disk {Name} is full", "C");
                    Log.For("Updater").Info("started");
                }
                finally
                {
                    Log.Initialize(null, true);
                }
            }

            // Other test classes log through the same static Log meanwhile; keep this test's events.
            var events = sink.Events.Where(e => e.Properties["SourceContext"].ToString() is "\"Foundation.Tests.LoggingTests\"" or "\"Updater\"").ToList();
            Assert.Equal(2, events.Count);
            var warning = events[0];
            Assert.Equal(LogEventLevel.Warning, warning.Level);
            // Serilog renders string property values in quotes, so "C" appears quoted in the
            // message and in the SourceContext values.
            Assert.Equal("Disk \"C\" is full", warning.RenderMessage());
            Assert.Equal("\"Foundation.Tests.LoggingTests\"", warning.Properties["SourceContext"].ToString());
            // Only the presence of Category and LocalTimestamp is checked, not their values.
            Assert.True(warning.Properties.ContainsKey("Category"));
            Assert.True(warning.Properties.ContainsKey("LocalTimestamp"));
            Assert.Equal(LogEventLevel.Information, events[1].Level);
            Assert.Equal("\"Updater\"", events[1].Properties["SourceContext"].ToString());
        }

        [Fact]
        public void RepeatCounter_collapses_consecutive_equal_events_into_one_count()
        {
            var sink = new CollectingSink();
            using (var logger = new LoggerConfiguration().WriteTo.RepeatCounter(c => c.Sink(sink)).CreateLogger())
            {
                // Trace: the first "lost" is written at once with count 1; the next two are held;
                // "found" differs, so the held run is written as one "lost" event with count 3,
                // followed by "found" itself, which gives three events.
                logger.Information("Probe {Id} lost", 7);
                logger.Information("Probe {Id} lost", 7);
                logger.Information("Probe {Id} lost", 7);
                logger.Information("Probe {Id} found", 7);
            }

            Assert.Equal(3, sink.Events.Count);
            Assert.Equal("Probe 7 lost", sink.Events[0].RenderMessage());
            // RepeatMsgCount renders with quotes, as "1" rather than 1, so it is compared as
            // quoted text.
            Assert.Equal("\"1\"", sink.Events[0].Properties["RepeatMsgCount"].ToString());
            Assert.Equal("Probe 7 lost", sink.Events[1].RenderMessage());
            Assert.Equal("\"3\"", sink.Events[1].Properties["RepeatMsgCount"].ToString());
            Assert.Equal("Probe 7 found", sink.Events[2].RenderMessage());
        }

        [Fact]
        public void RepeatCounter_with_a_maximum_writes_a_count_every_maximum_repeats()
        {
            var sink = new CollectingSink();
            using (var logger = new LoggerConfiguration().WriteTo.RepeatCounter(c => c.Sink(sink), 2).CreateLogger())
            {
                for (var i = 0; i < 5; i++)
                {
                    logger.Warning("Tick");
                }
            }

            // first event, counts 2 and 4 at the maximum, and the pending count 5 on dispose
            Assert.Equal(new[] { "\"1\"", "\"2\"", "\"4\"", "\"5\"" },
                sink.Events.Select(e => e.Properties["RepeatMsgCount"].ToString()));
            // A maximum of 1 is refused with ArgumentOutOfRangeException when the sink is
            // configured, before any logger is created.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                new LoggerConfiguration().WriteTo.RepeatCounter(c => c.Sink(sink), 1));
        }

        [Fact]
        public void RepeatCounter_starts_a_new_run_at_one_after_a_run_ending_on_the_maximum()
        {
            var sink = new CollectingSink();
            using (var logger = new LoggerConfiguration().WriteTo.RepeatCounter(c => c.Sink(sink), 2).CreateLogger())
            {
                logger.Warning("Tick");
                logger.Warning("Tick");
                // Tick's run ended exactly on the maximum, so nothing is held; Tock then starts a
                // new run at 1, and its second event reaches the maximum, leaving nothing to write
                // on dispose.
                logger.Warning("Tock");
                logger.Warning("Tock");
            }

            // Tick, its count 2 at the maximum, Tock, and Tock's own count 2 at the maximum
            Assert.Equal(new[] { "\"1\"", "\"2\"", "\"1\"", "\"2\"" },
                sink.Events.Select(e => e.Properties["RepeatMsgCount"].ToString()));
            // The fourth event is the count record, and it renders Tock's message, so the count is
            // carried on that run's own message.
            Assert.Equal("Tock", sink.Events[3].RenderMessage());
        }

        [Fact]
        public void TraceSink_writes_root_and_formatted_event_to_trace()
        {
            var listener = new CollectingTraceListener();
            // Trace.Listeners is shared by the whole process; the finally removes the listener so
            // it does not collect output from later tests.
            Trace.Listeners.Add(listener);
            try
            {
                // The formatter renders only the message; the second argument appears as a prefix
                // before " : ", as the assert below expects.
                var sink = new TraceSink(new MessageTemplateTextFormatter("{Message}"), "VELNONOR.Test");
                using (var logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger())
                {
                    logger.Error("Scan {Name} failed", "A1");
                }
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // Any captured line is enough, since the sink may write other lines around the event.
            Assert.Contains(listener.Lines, l => l.Contains("VELNONOR.Test : Scan \"A1\" failed"));
        }
    }
}
