/*
 * Registers a logger and a logger factory built by InTouchLogging under the entry assembly's name,
 * together with the DoNothing GDPR client.
 */
using GDPR.Core;
using InTouch.Logging;
using StructureMap;

namespace InTouch.SetupContentFileDownloader
{
    public class ContentFileDownloaderLoggingRegistry : Registry
    {
        public ContentFileDownloaderLoggingRegistry()
            : this(true)
        {
        }

        /// <summary>
        /// The parameterless constructor chains here with true, so registering this registry by
        /// type always attaches the console logger.
        /// </summary>
        public ContentFileDownloaderLoggingRegistry(bool attachConsoleLogger = true)
        {
            var logBuilder = InTouchLogging.CreateLoggerFor(HostName, attachConsoleLogger, UserStrategy, new DoNothing(), new SetupsEnvironment());
            For<Velnonor.Logging.ILogger>().Use(logBuilder.DefaultLogger).Transient();
            For<Velnonor.Logging.ILoggerFactory>().Use(logBuilder.DefaultLoggerFactory).Transient();
            For<IGDPRCoreClient>().Use<DoNothing>().Singleton();
        }

        protected string HostName => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name;

        protected LoggingUserStrategy UserStrategy => LoggingUserStrategy.FallBackUserName;
    }
}
