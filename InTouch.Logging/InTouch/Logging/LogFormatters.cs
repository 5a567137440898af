/*
 * Writes InTouch log lines through extension methods on ILogger, each one prefixing a fixed area
 * tag before calling the matching level. The Format overloads build the text, and Warn and Error
 * decide how an optional exception is attached. Info calls never carry an exception, while Fatal
 * always does.
 */
using Velnonor.Logging;

namespace InTouch.Logging;

/// <summary>
/// One line shape per area of InTouch, "[AREA] source: message", so the logs of the service,
/// the setups and the workflows can be told apart and searched.
/// </summary>
public static class LogFormatters
{
    /// <summary>
    /// LogService("started", "Scheduler") writes "[SERVICE] Scheduler: started" at Info.
    /// </summary>
    public static void LogService(this ILogger logger, string message, string source) =>
        logger.Info(Format("SERVICE", source, message));

    public static void LogServiceWarn(this ILogger logger, string message, string source, Exception exception = null) =>
        Warn(logger, Format("SERVICE", source, message), exception);

    public static void LogServiceError(this ILogger logger, string message, string source, Exception exception = null) =>
        Error(logger, Format("SERVICE", source, message), exception);

    public static void LogControllerError(this ILogger logger, string message, string controller, Exception exception = null) =>
        Error(logger, Format("CONTROLLER", controller, message), exception);

    /// <summary>
    /// Areas without a source have no colon: LogBootstrap("ready") writes "[BOOTSTRAP] ready".
    /// </summary>
    public static void LogBootstrap(this ILogger logger, string message) =>
        logger.Info(Format("BOOTSTRAP", message));

    public static void LogBootstrapWarn(this ILogger logger, string message, Exception exception = null) =>
        Warn(logger, Format("BOOTSTRAP", message), exception);

    public static void LogBootstrapError(this ILogger logger, string message, Exception exception = null) =>
        Error(logger, Format("BOOTSTRAP", message), exception);

    /// <summary>
    /// The exception is required here and goes to the logger, not into the text.
    /// </summary>
    public static void LogBootstrapFatal(this ILogger logger, string message, Exception exception) =>
        logger.Fatal(exception, Format("BOOTSTRAP", message));

    public static void LogSetup(this ILogger logger, string message) =>
        logger.Info(Format("SETUP", message));

    public static void LogSetupError(this ILogger logger, string message, Exception exception = null) =>
        Error(logger, Format("SETUP", message), exception);

    public static void LogRepair(this ILogger logger, string message) =>
        logger.Info(Format("REPAIR", message));

    public static void LogRepairError(this ILogger logger, string message, Exception exception = null) =>
        Error(logger, Format("REPAIR", message), exception);

    public static void LogExpunge(this ILogger logger, string message) =>
        logger.Info(Format("EXPUNGE", message));

    public static void LogExpungeError(this ILogger logger, string message, Exception exception = null) =>
        Error(logger, Format("EXPUNGE", message), exception);

    public static void LogStateMachine(this ILogger logger, string message, string source) =>
        logger.Info(Format("STATE MACHINE", source, message));

    public static void LogStateMachineWarn(this ILogger logger, string message, string source, Exception exception = null) =>
        Warn(logger, Format("STATE MACHINE", source, message), exception);

    public static void LogStateMachineError(this ILogger logger, string message, string source, Exception exception = null) =>
        Error(logger, Format("STATE MACHINE", source, message), exception);

    /// <summary>
    /// Unlike the other sourced methods, this one takes the source before the message.
    /// </summary>
    public static void LogInTouchClientError(this ILogger logger, string source, string message, Exception exception = null) =>
        Error(logger, Format("CLIENT", source, message), exception);

    /// <summary>
    /// An answer after 120 ms is written as "[HTTP] &lt;uri&gt; answered in 120 ms".
    /// </summary>
    public static void LogHttpClientResponse(this ILogger logger, Uri uri, long elapsedMilliseconds) =>
        logger.Info(Format("HTTP", $"{uri} answered in {elapsedMilliseconds} ms"));

    /// <summary>
    /// The reason follows a colon, as in "[HTTP] &lt;uri&gt; failed after 3000 ms: timeout", with
    /// the exception handled by Warn.
    /// </summary>
    public static void LogHttpClientWarn(this ILogger logger, Uri uri, long elapsedMilliseconds, string reason, Exception exception = null) =>
        Warn(logger, Format("HTTP", $"{uri} failed after {elapsedMilliseconds} ms: {reason}"), exception);

    private static string Format(string area, string message) => $"[{area}] {message}";

    private static string Format(string area, string source, string message) => $"[{area}] {source}: {message}";

    /// <summary>
    /// A warning keeps the exception inside the message, as its text on the next line.
    /// </summary>
    private static void Warn(ILogger logger, string message, Exception exception)
    {
        if (exception is null)
            logger.Warn(message);
        else
            logger.Warn($"{message}{Environment.NewLine}{exception}");
    }

    /// <summary>
    /// An error hands the exception to the logger as its own argument, and the message text stays
    /// as built.
    /// </summary>
    private static void Error(ILogger logger, string message, Exception exception)
    {
        if (exception is null)
            logger.Error(message);
        else
            logger.Error(exception, message);
    }
}
