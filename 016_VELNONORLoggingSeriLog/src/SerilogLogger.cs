/*
 * Adapts the library's LogMessage to Serilog. Each call binds the message text against its data to
 * get a template and properties, then adds Category and LocalTimestamp properties and maps the
 * level. It writes a single LogEvent, stamped with UTC time, through the wrapped Serilog logger.
 */
using System;
using System.Linq;
using Velnonor.Logging;

namespace VELNONOR.Logging.SeriLog
{
    public class SerilogLogger : ILogger
    {
        readonly Serilog.ILogger _log;

        public SerilogLogger(Serilog.ILogger log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }

            _log = log;
        }

        public void Write(LogMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // Placeholders in Text are bound to the values in Data, so "User {Id}" with data [42]
            // yields an Id property of 42.
            _log.BindMessageTemplate(
                message.Text,
                message.Data,
                out var template,
                out var properties);

            // A null Category becomes an empty string, so every event carries the property; false
            // turns off destructuring.
            _log.BindProperty(
                "Category",
                message.Category ?? string.Empty,
                false,
                out var category);

            _log.BindProperty(
                "LocalTimestamp",
                DateTimeOffset.Now,
                false,
                out var localTimestamp);

            // The event timestamp is UTC, while LocalTimestamp records the machine's local time
            // with its offset.
            var logEvent = new Serilog.Events.LogEvent(
                DateTimeOffset.UtcNow,
                ConvertLogLevel(message.Level),
                message.Exception,
                template,
                properties.Concat(new[] { category, localTimestamp }));

            _log.Write(logEvent);
        }

        /// <summary>
        /// Info and Warn become Information and Warning; any value outside the five named levels
        /// throws instead of falling back to a default.
        /// </summary>
        Serilog.Events.LogEventLevel ConvertLogLevel(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Debug:
                    return Serilog.Events.LogEventLevel.Debug;

                case LogLevel.Info:
                    return Serilog.Events.LogEventLevel.Information;

                case LogLevel.Warn:
                    return Serilog.Events.LogEventLevel.Warning;

                case LogLevel.Error:
                    return Serilog.Events.LogEventLevel.Error;

                case LogLevel.Fatal:
                    return Serilog.Events.LogEventLevel.Fatal;

                default:
                    throw new ArgumentOutOfRangeException(nameof(level), level, null);
            }
        }
    }
}
