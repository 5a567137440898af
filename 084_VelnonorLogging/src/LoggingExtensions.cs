namespace Velnonor.Logging
{
    using System;

    /// <summary>
    /// Extensions for the <see cref="ILogger"/> interface.
    /// </summary>
    public static class LoggingExtensions
    {
        /// <summary>
        /// Write a debug message with no exception
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        public static void Debug(this ILogger logger, string messageTemplate)
        {
            // Passing an explicit object[] binds to the params overload instead of calling this
            // method again.
            logger.Debug(messageTemplate, new object[0]);
        }

        /// <summary>
        /// Write a debug message with  propery values ignoring any exceptions
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        /// <param name="propertyValues">Optional parameters to use in the "What to write parameter"</param>
        public static void Debug(this ILogger logger, string messageTemplate, params object[] propertyValues)
        {
            // Named arguments skip the exception parameter, which comes before messageTemplate in
            // the private Write.
            logger.Write(LogLevel.Debug, messageTemplate: messageTemplate, propertyValues: propertyValues);
        }

        /// <summary>
        /// Write an info message with no exception
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        public static void Info(this ILogger logger, string messageTemplate)
        {
            // The explicit empty array picks the params overload and so avoids recursion.
            logger.Info(messageTemplate, new object[0]);
        }

        /// <summary>
        /// Write an info message with  propery values ignoring any exceptions
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        /// <param name="propertyValues">Optional parameters to use in the "What to write parameter"</param>
        public static void Info(this ILogger logger, string messageTemplate, params object[] propertyValues)
        {
            // With no exception given, the private Write passes null, and DefaultLogger then
            // writes no stack trace.
            logger.Write(LogLevel.Info, messageTemplate: messageTemplate, propertyValues: propertyValues);
        }

        /// <summary>
        /// Write a warn message with no exception
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        public static void Warn(this ILogger logger, string messageTemplate)
        {
            // The explicit empty array picks the params overload and so avoids recursion.
            logger.Warn(messageTemplate, new object[0]);
        }

        /// <summary>
        /// Write a warn message with  propery values ignoring any exceptions
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        /// <param name="propertyValues">Optional parameters to use in the "What to write parameter"</param>
        public static void Warn(this ILogger logger, string messageTemplate, params object[] propertyValues)
        {
            // Warn is the same as Info apart from the level it records.
            logger.Write(LogLevel.Warn, messageTemplate: messageTemplate, propertyValues: propertyValues);
        }

        /// <summary>
        /// Write an error message with no exception
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        public static void Error(this ILogger logger, string messageTemplate)
        {
            // The explicit empty array picks the params overload and so avoids recursion.
            logger.Error(messageTemplate, new object[0]);
        }

        /// <summary>
        /// Write an error message with  propery values ignoring any exceptions
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        /// <param name="propertyValues">Optional parameters to use in the "What to write parameter"</param>
        public static void Error(this ILogger logger, string messageTemplate, params object[] propertyValues)
        {
            // A call like Error("text", someException) binds to the obsolete overload below, not
            // to this one, because an exact Exception match beats params.
            logger.Write(LogLevel.Error, messageTemplate: messageTemplate, propertyValues: propertyValues);
        }

        /// <summary>
        /// Write an error message from an exception
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="exception">Runtime exception that occured</param>
        public static void Error(this ILogger logger, Exception exception)
        {
            // The exception's Message becomes the text; a null exception throws
            // NullReferenceException here.
            logger.Write(LogLevel.Error, exception: exception, messageTemplate: exception.Message);
        }

        /// <summary>
        /// Write an error message from an exception
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        /// <param name="exception">Runtime exception that occured</param>
        [Obsolete("Prefere the method with the exception first in the signature. This helps keep propertyValues params closer to the message string, improving readability.")]
        public static void Error(this ILogger logger, string messageTemplate, Exception exception)
        {
            // The message and exception are both recorded, but the logger gets no property values.
            logger.Write(LogLevel.Error, exception: exception, messageTemplate: messageTemplate);
        }

        /// <summary>
        /// Write an error message from an exception and with propery values
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="exception">Runtime exception that occured</param>
        /// <param name="messageTemplate">What to write</param>
        /// <param name="propertyValues">Optional parameters to use in the "What to write parameter"</param>
        public static void Error(this ILogger logger, Exception exception, string messageTemplate, params object[] propertyValues)
        {
            // The exception comes first so the property values sit right after the template they
            // fill.
            logger.Write(LogLevel.Error, exception: exception, messageTemplate: messageTemplate, propertyValues: propertyValues);
        }

        /// <summary>
        /// Write a fatal message with no exception
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        public static void Fatal(this ILogger logger, string messageTemplate)
        {
            // The explicit empty array picks the params overload and so avoids recursion.
            logger.Fatal(messageTemplate, new object[0]);
        }

        /// <summary>
        /// Write a fatal message with  propery values ignoring any exceptions
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="messageTemplate">What to write</param>
        /// <param name="propertyValues">Optional parameters to use in the "What to write parameter"</param>
        public static void Fatal(this ILogger logger, string messageTemplate, params object[] propertyValues)
        {
            // With no exception given, the output has no stack trace.
            logger.Write(LogLevel.Fatal, messageTemplate: messageTemplate, propertyValues: propertyValues);
        }

        /// <summary>
        /// Write an fatal message from an exception
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="exception">Runtime exception that occured</param>
        public static void Fatal(this ILogger logger, Exception exception)
        {
            // The exception's Message becomes the text; a null exception throws
            // NullReferenceException here.
            logger.Write(LogLevel.Fatal, exception: exception, messageTemplate: exception.Message);
        }

        /// <summary>
        /// Write an fatal message from an exception and with propery values
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="exception">Runtime exception that occured</param>
        /// <param name="messageTemplate">What to write</param>
        /// <param name="propertyValues">Optional parameters to use in the "What to write parameter"</param>
        public static void Fatal(this ILogger logger, Exception exception, string messageTemplate, params object[] propertyValues)
        {
            // Same as the Error overload with this shape, apart from the level it records.
            logger.Write(LogLevel.Fatal, exception: exception, messageTemplate: messageTemplate, propertyValues: propertyValues);
        }
        
        /// <summary>
        /// Write a message to the logger
        /// </summary>
        /// <param name="logger">the logger instance to use</param>
        /// <param name="level">What <see cref="LogLevel"/> of the message</param>
        /// <param name="exception">Writes the message with the indicated exception</param>
        /// <param name="messageTemplate">What to write</param>
        /// <param name="propertyValues">Optional parameters to use in the "What to write parameter"</param>
        private static void Write(this ILogger logger, LogLevel level, Exception exception = null, string messageTemplate = "", params object[] propertyValues)
        {
            // With one LogMessage argument, ILogger.Write is chosen over this extension, so this
            // call does not recurse.
            logger.Write(new LogMessage(level, exception, messageTemplate, propertyValues));
        }
    }
}
