namespace Velnonor.Logging
{
    /// <summary>
    /// An abstraction for logging.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Write the log message
        /// </summary>
        /// <param name="message">See <see cref="LogMessage"/></param>
        void Write(LogMessage message);
    }
}
