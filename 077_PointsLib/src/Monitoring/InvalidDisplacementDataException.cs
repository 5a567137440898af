using System;

namespace PointsLib.Monitoring
{
    /// <summary>
    /// This exception is thrown when reference points do not match with displaced points
    /// </summary>
    [global::System.Serializable]
    public class InvalidDisplacementDataException : Exception
    {
        /// <summary>
        /// Creates a new empty exception
        /// </summary>
        public InvalidDisplacementDataException() { }

        /// <summary>
        /// Creates a new exception with a user defined message
        /// </summary>
        /// <param name="message">The exception message to display</param>
        public InvalidDisplacementDataException(string message) : base(message) { }

        /// <summary>
        /// Creates a  nw exception with a user defined message and a child exception
        /// </summary>
        /// <param name="message">The exception message to display</param>
        /// <param name="innerException">The child exception which this exception is wrapping</param>
        public InvalidDisplacementDataException(string message, Exception innerException) : base(message, innerException) { }
    }
}
