using System;
namespace PointsLib.Monitoring
{
    /// <summary>
    /// This class is the exception that is thrown when a survey area is not valid
    /// <note>A Survey Area is one where a monitoring survey occurs</note>
    /// </summary>
    [Serializable]
    public class SurveyAreaInvalidException:Exception
    {
        /// <summary>
        /// The constructor that creates a new blank instance of a <see cref="SurveyAreaInvalidException"/> class
        /// </summary>
        public SurveyAreaInvalidException()
        {
        }

        /// <summary>
        /// The constructor that creates a new instance of a <see cref="SurveyAreaInvalidException"/> class with a message
        /// </summary>
        /// <param name="message">A <see cref="System.String"/> message to display</param>
        public SurveyAreaInvalidException(string message) : base(message)
        {
        }

        /// <summary>
        /// The constructor that creates a new instance of a <see cref="SurveyAreaInvalidException"/> class with a <see cref="System.String"/> message and an inner exception
        /// </summary>
        /// <param name="message">The message to display</param>
        /// <param name="ex">The <see cref="System.Exception"/> object which contains more details of the exception that caused this exception</param>
        public SurveyAreaInvalidException(string message,Exception ex) : base(message,ex)
        {
        }
    }
}
