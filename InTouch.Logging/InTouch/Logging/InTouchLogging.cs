using GDPR.Core;
using InTouch.Conventions;
using InTouch.Logging.Configuration;
using Serilog;
using VELNONOR.Logging.SeriLog;
using Velnonor.Logging;
using ILogger = Velnonor.Logging.ILogger;

namespace InTouch.Logging;

public static class InTouchLogging
{
    private const string Template = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] [{User}] {SourceContext} {Message:lj}{NewLine}{Exception}";

    /// <summary>
    /// Builds the logging of one program: a daily file &lt;host&gt;.log under the InTouch logs
    /// folder (and the console when asked), each line naming the user chosen by the strategy.
    /// </summary>
    public static ILogBuilder CreateLoggerFor(string hostName, bool attachConsoleLogger, LoggingUserStrategy userStrategy,
        IGDPRCoreClient gdpr, IApplicationEnvironment environment)
    {
        hostName ??= InTouchService.ShortName;
        var user = new UserEnricher(Environment.UserName);
        // The logged-in user is read through WMI, which only Windows has.
        if (userStrategy == LoggingUserStrategy.FallBackUserName && OperatingSystem.IsWindows())
            gdpr.LoggedInUser.Subscribe(loggedIn => user.Name = string.IsNullOrEmpty(loggedIn) ? Environment.UserName : loggedIn);

        return Create(hostName, Path.Combine(InTouchEnvironment.LogsFolder.FullName, $"{hostName}.log"), environment.InDevelopment,
            attachConsoleLogger, user, RollingInterval.Day);
    }

    /// <summary>
    /// Logging of a setup run into the one file it names; debug lines only when asked.
    /// </summary>
    internal static ILogBuilder CreateLoggerTo(string logFile, bool debug) =>
        Create(Path.GetFileNameWithoutExtension(logFile), logFile, debug, false, new UserEnricher(Environment.UserName), RollingInterval.Infinite);

    private static ILogBuilder Create(string hostName, string logFile, bool debug, bool attachConsoleLogger, UserEnricher user, RollingInterval rolling)
    {
        var configuration = new LoggerConfiguration()
            .MinimumLevel.Is(debug ? Serilog.Events.LogEventLevel.Debug : Serilog.Events.LogEventLevel.Information)
            .Enrich.With(user)
            .WriteTo.File(logFile, outputTemplate: Template, rollingInterval: rolling, retainedFileCountLimit: 10, shared: true);

        if (attachConsoleLogger)
            configuration = configuration.WriteTo.Console(outputTemplate: Template);

        var factory = new SerilogLoggerFactory(configuration);
        return new LogBuilder(factory.Create(hostName), factory);
    }

    private sealed class UserEnricher(string name) : Serilog.Core.ILogEventEnricher
    {
        public string Name { get; set; } = name;

        public void Enrich(Serilog.Events.LogEvent logEvent, Serilog.Core.ILogEventPropertyFactory propertyFactory) =>
            logEvent.AddOrUpdateProperty(propertyFactory.CreateProperty("User", Name));
    }

    private sealed class LogBuilder(ILogger defaultLogger, ILoggerFactory defaultLoggerFactory) : ILogBuilder
    {
        public ILogger DefaultLogger { get; } = defaultLogger;

        public ILoggerFactory DefaultLoggerFactory { get; } = defaultLoggerFactory;
    }
}
