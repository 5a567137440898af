namespace Velnonor.Logging
{
    /// <summary>
    /// Logger to write message to the debug console
    /// </summary>
    public interface IDebugLogger
    {
        /// <summary>
        /// Write the message to the ouput log
        /// </summary>
        /// <param name="message">Message to write</param>
        void WriteLine(string message);
    }
}
