namespace Velnonor.Logging
{
    using System;
    using System.Text;

    /// <summary>
    /// This is the default <see cref="ILogger"/> used
    /// </summary>
    [Equals]
    public sealed class DefaultLogger : ILogger
    {
        /// <summary>
        /// Indicator of whether data protection should happen
        /// </summary>
        private readonly bool _enableDataProtection;

        /// <summary>
        /// The type of the logger, that the logger is for, either a <see cref="Type"/> FQN, or what ever the context desired.
        /// </summary>
        private readonly string _loggerType;

        /// <summary>
        /// The previously supplied <see cref="IDebugLogger"/> instance, which outputs the logs to a debug window
        /// </summary>
        private readonly IDebugLogger _debugLogger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultLogger"/> class.
        /// </summary>
        /// <param name="debugLogger">Previously supplied <see cref="IDebugLogger"/> instance, which outputs the logs to a debug window</param>
        /// <param name="type">The type of the logger, that the logger is for</param>
        /// <param name="enableDataProtection">Indicator of whether data protection should happen</param>
        /// <exception cref="System.ArgumentNullException">Throws if any of the arguments are null</exception>
        public DefaultLogger(IDebugLogger debugLogger, Type type, bool enableDataProtection = true)
        {
            // Type is checked before the debug logger, so when both are null the exception names
            // "type".
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Any missing argument throws here, so no logger is built that would fail later on its
            // first Write.
            this._debugLogger = debugLogger ?? throw new ArgumentNullException("debugLogger");
            this._enableDataProtection = enableDataProtection;
            // The full type name becomes the context shown in every line, e.g. "My.App.Service".
            this._loggerType = type.FullName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultLogger"/> class.
        /// </summary>
        /// <param name="debugLogger">Previously supplied <see cref="IDebugLogger"/> instance, which outputs the logs to a debug window</param>
        /// <param name="contextDescription">The context of the logger, that the logger is for</param>
        /// <param name="enableDataProtection">Indicator of whether data protection should happen</param>
        /// <exception cref="System.ArgumentNullException">Throws if any of the arguments are null</exception>
        public DefaultLogger(IDebugLogger debugLogger, string contextDescription, bool enableDataProtection = true)
        {
            // An empty description is rejected as well as null, so every line carries a non-empty
            // context.
            if (string.IsNullOrEmpty(contextDescription))
            {
                throw new ArgumentNullException("contextDescription");
            }

            this._debugLogger = debugLogger ?? throw new ArgumentNullException("debugLogger");
            this._loggerType = contextDescription;
            this._enableDataProtection = enableDataProtection;
        }

        /// <summary>
        /// Write the log message
        /// </summary>
        /// <param name="message">See <see cref="LogMessage"/></param>
        public void Write(LogMessage message)
        {
            var builder = new StringBuilder();
            // The line reads "<now> [Level] context - text", with the time formatted by the
            // current culture. With protection on, a null Text throws, because Regex.Replace does
            // not accept null input.
            builder.Append($"{DateTime.Now} [{message.Level}] {this._loggerType} - {(this._enableDataProtection ? PrivateDataRemover.RemovePrivacyData(message.Text) : message.Text)}");

            // Only an exception with a stack trace adds output; one that was created but never
            // thrown has a null trace and is left out.
            if (message.Exception?.StackTrace != null)
            {
                // The stack trace gets the same user-name masking as the text, because file paths
                // in it can contain the user's profile folder.
                builder.AppendLine(this._enableDataProtection ? PrivateDataRemover.RemovePrivacyData(message.Exception.StackTrace) : message.Exception.StackTrace);
            }

            // The whole message, stack trace included, goes out in a single WriteLine call.
            this._debugLogger.WriteLine(builder.ToString());
        }
    }
}
