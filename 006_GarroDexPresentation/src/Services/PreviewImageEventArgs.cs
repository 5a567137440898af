using System;
using System.Windows.Media;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// EventArgs for the Preview Image events
    /// </summary>
    public class PreviewImageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the class
        /// </summary>
        public PreviewImageEventArgs(string llpSerialNumber, byte[] imageArray, int imageWidth, int imageHeight, PixelFormat pixelFormat)
        {
            LlpSerialNumber = llpSerialNumber;
            // The array is stored as given, so the caller and all subscribers share the same
            // buffer.
            ImageArray = imageArray;
            // Width, height and pixel format are not checked against the array length; consumers
            // must confirm the buffer is large enough before building a bitmap.
            ImageWidth = imageWidth;
            ImageHeight = imageHeight;
            PixelFormat = pixelFormat;
        }

        /// <summary>
        /// Serial Number of the LLP that sent the image
        /// </summary>
        public string LlpSerialNumber { get; private set; }

        /// <summary>
        /// Image array
        /// </summary>
        public byte[] ImageArray { get; private set; }

        /// <summary>
        /// Image width
        /// </summary>
        public int ImageWidth { get; private set; }

        /// <summary>
        /// Image height
        /// </summary>
        public int ImageHeight { get; private set; }

        /// <summary>
        /// Pixel format of the image
        /// </summary>
        public PixelFormat PixelFormat { get; private set; }
    }
}
