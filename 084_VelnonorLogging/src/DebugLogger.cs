namespace Velnonor.Logging
{
    using System.Diagnostics;

    /// <summary>
    /// An <see cref="IDebugLogger"/> which uses the Debug.WriteLine method
    /// </summary>
    public class DebugLogger : IDebugLogger
    {
        /// <summary>
        /// Write the message to the debug logger
        /// </summary>
        /// <param name="message">Message to write</param>
        public void WriteLine(string message)
        {
            // Debug.WriteLine is marked [Conditional("DEBUG")], so this call is compiled away
            // unless the build defines DEBUG, and nothing is written.
            Debug.WriteLine(message);
        }
    }
}
