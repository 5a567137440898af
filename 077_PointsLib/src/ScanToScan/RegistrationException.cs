using System;

namespace PointsLib.ScanToScan
{
    /// <summary>
    /// Exception thrown as a result of ScanToScan classes falling over while trying to converge
    /// </summary>
    public class RegistrationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the RegistrationException class.
        /// </summary>
        public RegistrationException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RegistrationException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public RegistrationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the RegistrationException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public RegistrationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
