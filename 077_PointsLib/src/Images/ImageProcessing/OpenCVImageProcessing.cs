using OpenCvSharp;
using OpenCvSharp.Extensions;
using PointsLib.Utility;
using System.Collections.Generic;
using System.Drawing;
using UtilitiesLib;
using UtilitiesLib.Extensions;

namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Represents an object that can process an intensity image.
    /// </summary>
    public class OpenCVImageProcessing
    {
        /// <summary>
        /// Set the source image.
        /// </summary>
        private Mat m_SrcImage;

        /// <summary>
        /// If the source image was loaded from a file, so has no row and column swap.
        /// </summary>
        private bool m_IsLoadedFromFile;

        /// <summary>
        /// Contains the results from the target detection, if <see cref="DetectTargets"/> is not called then this object will be null.
        /// </summary>
        public DetectedTargets Targets { get; private set; }

        /// <summary>
        /// If the targets were detected, if the <see cref="Targets"/> is null i.e. the <see cref="DetectTargets"/> has not been called then this method will return false.
        /// </summary>
        public bool AreTargetsDetected
        {
            // False until DetectTargets has run and produced a target set.
            get
            {
                if (Targets != null && Targets.AreTargetsDetected)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Image to be processed.
        /// </summary>
        private Mat m_ModifiedImage;

        /// <summary>
        /// Lower intensity threshold.
        /// </summary>
        public byte LowerIntensityThreshold { get; set; } = 200;

        /// <summary>
        /// Upper intensity threshold.
        /// </summary>
        public byte UpperIntensityThreshold { get; set; } = 255;

        #region Constructors

        /// <summary>
        /// Create an instance of <see cref="OpenCVImageProcessing"/> using a filepath. 
        /// </summary>
        /// <param name="filepath"></param>
        public OpenCVImageProcessing(string filepath)
        {
            // Loaded as three-channel colour, then flattened to grey in three channels so coloured
            // markers can be drawn over it.
            m_SrcImage = new Mat(filepath, ImreadModes.Color);
            m_IsLoadedFromFile = true;
            OpenCVSharedMethods.ConvertToGreyscaleWithRGBChannels(m_SrcImage, out m_ModifiedImage);
        }

        /// <summary>
        /// Create an instance of <see cref="OpenCVImageProcessing"/> given a <see cref="DoubleImage"/>.
        /// </summary>
        /// <param name="image"></param>
        public OpenCVImageProcessing(DoubleImage image)
        {
            // Each image row becomes a matrix row, so X and Y are swapped relative to OpenCV's
            // point order; see the point conversions.
            byte[,] imageArray = image.ImageArray.DoubleToByte();
            m_SrcImage = new Mat(imageArray.GetLength(0), imageArray.GetLength(1), MatType.CV_8UC1, imageArray);
            OpenCVSharedMethods.ConvertToGreyscaleWithRGBChannels(m_SrcImage, out m_ModifiedImage);
        }

        /// <summary>
        /// Create an instance of <see cref="OpenCVImageProcessing"/> given a <see cref="byte"/> array.
        /// </summary>
        /// <param name="imageArray"></param>
        public OpenCVImageProcessing(byte[,] imageArray)
        {
            m_SrcImage = new Mat(imageArray.GetLength(0), imageArray.GetLength(1), MatType.CV_8UC1, imageArray);
            OpenCVSharedMethods.ConvertToGreyscaleWithRGBChannels(m_SrcImage, out m_ModifiedImage);
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Reset the raster being processed as the the original source.
        /// </summary>
        public void ResetRaster()
        {
            // Rebuilds from the source image, discarding any drawn markers.
            m_ModifiedImage = null;
            OpenCVSharedMethods.ConvertToGreyscaleWithRGBChannels(m_SrcImage, out m_ModifiedImage);
        }

        /// <summary>
        /// Detect targets in the source image.
        /// </summary>
        /// <returns></returns>
        public bool DetectTargets()
        {
            // Thresholding needs a single-channel image, while the working image keeps three
            // channels for drawing.
            OpenCVSharedMethods.ConvertImageColourType(m_ModifiedImage, out Mat greyscale, OpenCVSharedMethods.ImageColourType.Grey);

            // The range check keeps pixels between the lower and upper bounds, both inclusive;
            // e.g. 200 to 255 keeps pixels of 200 and up.
            var connectedComponents = Cv2.ConnectedComponentsEx(greyscale.InRange(new Scalar(LowerIntensityThreshold), new Scalar(UpperIntensityThreshold)));
            if (connectedComponents != null)
            {
                // The working image is passed by reference so detection can draw onto it.
                Targets = new DetectedTargets(ref m_ModifiedImage, connectedComponents);
            }

            return AreTargetsDetected;
        }

        /// <summary>
        /// Draw points on the image.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="openCVColours"></param>
        /// <param name="shape"></param>
        public void DrawPoints(IEnumerable<I2DCoordinate> points, OpenCVColours openCVColours = OpenCVColours.Red, OpenCVShapes shape = OpenCVShapes.Cross)
        {
            Scalar colour = OpenCVSharedMethods.ConvertToInternalOpenCVColourType(openCVColours);
            points.Iterate(pt =>
            {
                switch (shape)
                {
                    case OpenCVShapes.Cross:
                        // Points are swapped to OpenCV order, with the column first, before
                        // drawing.
                        OpenCVSharedMethods.DrawCross(ref m_ModifiedImage, OpenCVSharedMethods.ConvertToPoint2d(pt), colour);
                        break;
                    case OpenCVShapes.Circle:
                        OpenCVSharedMethods.DrawCircle(ref m_ModifiedImage, OpenCVSharedMethods.ConvertToPoint2d(pt), colour);
                        break;
                }
            });
        }

        /// <summary>
        /// Get the bitmap from the processed image stored in the object.
        /// </summary>
        /// <returns></returns>
        public Bitmap GetBitmap()
        {
            return CreateBitmap(m_ModifiedImage);
        }

        #endregion
       

        #region Private methods

        /// <summary>
        /// Create a bitmap from the given image.
        /// </summary>
        /// <param name="rectView"></param>
        /// <returns></returns>
        private Bitmap CreateBitmap(Mat rectView)
        {
            var bitmap = BitmapConverter.ToBitmap(rectView);
            // Rotating 90 degrees with an X flip transposes the image, undoing the row and column
            // swap made when the array was loaded.
            if (!m_IsLoadedFromFile)
            {
                bitmap.RotateFlip(RotateFlipType.Rotate90FlipX);
            }
            return bitmap;
        }

        #endregion
    }
}
