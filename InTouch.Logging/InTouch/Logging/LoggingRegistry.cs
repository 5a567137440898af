using GDPR.Core;
using InTouch.Conventions;
using StructureMap;
using Velnonor.Logging;

namespace InTouch.Logging;

/// <summary>
/// Registers the program's logger and logger factory (see <see cref="InTouchLogging"/>) and
/// hands them to the static <see cref="Log"/> as well.
/// </summary>
public class LoggingRegistry : Registry
{
    public LoggingRegistry(bool attachConsoleLogger = false, bool ignoreInstalledUwpValidation = true)
    {
        var gdpr = new GDPRCoreClientFactory().NewGDPRCoreClient();
        var logBuilder = InTouchLogging.CreateLoggerFor(HostName, attachConsoleLogger, UserStrategy, gdpr, new ApplicationEnvironment(gdpr));
        Log.Initialize(logBuilder.DefaultLoggerFactory, true);

        For<ILogger>().Use(logBuilder.DefaultLogger).Transient();
        For<ILoggerFactory>().Use(logBuilder.DefaultLoggerFactory).Transient();
        For<IGDPRCoreClient>().Use(gdpr).Singleton();
    }

    /// <summary>
    /// The log host name is the entry assembly's name.
    /// </summary>
    protected string HostName => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name;

    protected virtual LoggingUserStrategy UserStrategy => LoggingUserStrategy.FallBackUserName;
}
