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
        if (userStrategy == LoggingUserStrategy.FallBackUserName)
            gdpr.LoggedInUser.Subscribe(loggedIn => user.Name = string.IsNullOrEmpty(loggedIn) ? Environment.UserName : loggedIn);

        var configuration = new LoggerConfiguration()
            .MinimumLevel.Is(environment.InDevelopment ? Serilog.Events.LogEventLevel.Debug : Serilog.Events.LogEventLevel.Information)
            .Enrich.With(user)
            .WriteTo.File(Path.Combine(InTouchEnvironment.LogsFolder.FullName, $"{hostName}.log"),
                outputTemplate: Template, rollingInterval: RollingInterval.Day, retainedFileCountLimit: 10, shared: true);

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
