namespace Velnonor.Logging
{
    /// <summary>
    /// This is the LogLevel at a log message has been written
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Denotes a LogLevel of Debug
        /// </summary>
        Debug = 0,

        /// <summary>
        /// Denotes a LogLevel of Info
        /// </summary>
        Info = 1,

        /// <summary>
        /// Denotes a LogLevel of Warn
        /// </summary>
        Warn = 2,

        /// <summary>
        /// Denotes a LogLevel of Error
        /// </summary>
        Error = 3,

        /// <summary>
        /// Denotes a LogLevel of Fatal
        /// </summary>
        Fatal = 4,
    }
}
