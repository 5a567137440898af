namespace Velnonor.Logging
{
    using System;

    /// <summary>
    /// A message that is used to log.
    /// </summary>
    [Equals]
    public class LogMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogMessage"/> class.
        /// </summary>
        /// <param name="level">The level of the message. The <see cref="Level"/> indicates what type of message being sent</param>
        /// <param name="text">The actual text of the log message</param>
        /// <param name="data">Any additional data that should be captured with the log messsage.</param>
        public LogMessage(LogLevel level, string text, params object[] data)
        {
            // Level, Text and Data are read-only after construction; only Exception and Category
            // can change later.
            Level = level;
            Text = text;
            // Through params, a call with no extra values stores an empty array; only an explicit
            // null array stores null.
            Data = data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogMessage"/> class.
        /// </summary>
        /// <param name="level">The level of the message. The <see cref="Level"/> indicates what type of message being sent</param>
        /// <param name="ex">An indicator of if an Exception occured</param>
        /// <param name="text">The actual text of the log message</param>
        /// <param name="data">Any additional data that should be captured with the log messsage.</param>
        public LogMessage(LogLevel level, Exception ex, string text, params object[] data)
            : this(level, text, data)
        {
            // The chained constructor runs first, so Level, Text and Data are already set when the
            // exception is stored.
            Exception = ex;
        }

        /// <summary>
        /// Gets the level of the message. The <see cref="Level"/> indicates what type of message being sent
        /// </summary>
        public LogLevel Level { get; }

        /// <summary>
        /// Gets the actual text of the log message
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Gets or sets an indicator of if an Exception occured
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Gets any additional data that should be captured with the log messsage.
        /// </summary>
        public object[] Data { get; }

        /// <summary>
        /// Gets or sets a category of the log message.
        /// </summary>
        [Obsolete("This should be obsoleted in the next major version. Prefer using logging contexts for this")]
        public string Category { get; set; }
    }
}
