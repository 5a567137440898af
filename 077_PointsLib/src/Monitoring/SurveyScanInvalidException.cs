using System;

namespace PointsLib.Monitoring
{
     /// <summary>
    /// This class is the exception that is thrown when a survey scan is not valid
    /// <note>A survey scan is a group of images taken in a specific direction</note>
    /// </summary>
    [Serializable]
    public class SurveyScanInvalidException : Exception
    {
        /// <summary>
        /// The constructor that creates a new blank instance of a SurveyScanInvalidException class
        /// </summary>
        public SurveyScanInvalidException()
        {
        }

        /// <summary>
        /// The constructor that creates a new instance of a SurveyScanInvalidException class with a message
        /// </summary>
        /// <param name="message">A string message to display</param>
        public SurveyScanInvalidException(string message) : base(message)
        {
        }

        /// <summary>
        /// The constructor that creates a new instance of a SurveyScanInvalidException class with a string message and an inner exception
        /// </summary>
        /// <param name="message">The message to display</param>
        /// <param name="ex">The Exception object which contains more details of the exceptiopn that caused this exception</param>
        public SurveyScanInvalidException(string message, Exception ex) : base(message, ex)
        {
        }
    }
}
