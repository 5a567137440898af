/*
 * Builds one Serilog Logger from a configuration and hands out SerilogLogger wrappers that share
 * it. Each wrapper is tagged with a source context taken from either a type or a string. Dispose
 * releases the shared logger.
 */
using System;
using Velnonor.Logging;
using Serilog;
using Serilog.Core;

namespace VELNONOR.Logging.SeriLog
{
    using ILogger = Velnonor.Logging.ILogger;

    public class SerilogLoggerFactory : ILoggerFactory, IDisposable
    {
        readonly Logger _logger;

        public SerilogLoggerFactory(LoggerConfiguration loggerConfiguration)
        {
            if (loggerConfiguration == null)
            {
                throw new ArgumentNullException(nameof(loggerConfiguration));
            }

            // The logger is built once here, and every logger created by this factory shares it
            // and its sinks.
            _logger = loggerConfiguration.CreateLogger();
        }

        public ILogger Create(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            return new SerilogLogger(_logger.ForContext(type));
        }

        public ILogger Create(string contextDescription)
        {
            // An empty description is rejected as well as null, and both cases throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(contextDescription))
            {
                throw new ArgumentNullException(nameof(contextDescription));
            }

            // This sets SourceContext directly, the same property that ForContext(type) fills with
            // the type's full name.
            return new SerilogLogger(_logger.ForContext("SourceContext", contextDescription, false));
        }

        public bool Disposed { get; private set; }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!Disposed)
            {
                Disposed = true;
                _logger.Dispose();
            }
        }
    }
}
