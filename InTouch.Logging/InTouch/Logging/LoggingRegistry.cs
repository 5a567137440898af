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
    /// <summary>
    /// The program's log under the InTouch logs folder. ignoreInstalledUwpValidation is taken as
    /// the app passes it; a build for this machine has no packaged (UWP) install to check.
    /// </summary>
    public LoggingRegistry(bool attachConsoleLogger = false, bool ignoreInstalledUwpValidation = true)
    {
        var gdpr = new GDPRCoreClientFactory().NewGDPRCoreClient();
        Register(InTouchLogging.CreateLoggerFor(HostName, attachConsoleLogger, UserStrategy, gdpr, new ApplicationEnvironment(gdpr)));
        For<IGDPRCoreClient>().Use(gdpr).Singleton();
    }

    /// <summary>
    /// For a setup run: everything goes to the given log file.
    /// </summary>
    public LoggingRegistry(bool isDebug, string logFile)
    {
        Register(InTouchLogging.CreateLoggerTo(logFile, isDebug));
    }

    private void Register(Configuration.ILogBuilder logBuilder)
    {
        Log.Initialize(logBuilder.DefaultLoggerFactory, true);
        For<ILogger>().Use(logBuilder.DefaultLogger).Transient();
        For<ILoggerFactory>().Use(logBuilder.DefaultLoggerFactory).Transient();
    }

    /// <summary>
    /// The log host name is the entry assembly's name.
    /// </summary>
    protected string HostName => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name;

    protected virtual LoggingUserStrategy UserStrategy => LoggingUserStrategy.FallBackUserName;
}
