using System;
using PointsLib.Localisation;
using PointsLib.Rendering;
using PointsLib.Maths;

namespace PointsLib.Images
{
    /// <summary>
    /// Exception for failures while rasterising an image; the constructors only pass the message
    /// and inner cause on to Exception.
    /// </summary>
    [Serializable()]
    public class ImageRastorisationException : Exception
    {
        /// <summary>
        /// Construct Image Rastorisation Exception without additional information
        /// </summary>
        public ImageRastorisationException()
        {

        }

        /// <summary>
        /// Construct Image Rastorisation Exception with a message about the issue
        /// </summary>
        /// <param name="message"></param>
        public ImageRastorisationException(string message) : base(message)
        {

        }

        /// <summary>
        /// Construct Image Rastorisation Exception with a message about the issue and the exception which caused it
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public ImageRastorisationException(string message, Exception ex) : base(message, ex)
        {

        }
    }
}
