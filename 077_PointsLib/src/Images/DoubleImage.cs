/*
 * Holds a two-dimensional grid of double values together with the physical width and height of one
 * pixel, and can render that grid to a bitmap. The public constructor checks that both pixel sizes
 * are positive and then stores the values. The protected parameterless constructor leaves every
 * field unset, so a derived class must fill them itself.
 */
using PointsLib.Rendering;
using PointsLib.Localisation;
using PointsLib.Maths;

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Numerics;

namespace PointsLib.Images
{
    public class DoubleImage : IDoubleImage
    {
        #region Fields
        /// <summary>
        /// The caller's array is stored by reference, not copied, and is not checked for null.
        /// </summary>
        protected double[,] m_ImageArray;
        protected double m_VerticalPixelSize;
        protected double m_HorizontalPixelSize;
        #endregion

        #region Properties
        #region IDoubleImage
        public double[,] ImageArray { get { return m_ImageArray; } }

        public double VerticalPixelSize { get { return m_VerticalPixelSize; } }

        public double HorizontalPixelSize { get { return m_HorizontalPixelSize; } }
        #endregion
        #endregion

        #region "Constructor/Destructor"
        /// <summary>
        /// Partial constructor for use by children
        /// </summary>
        protected DoubleImage()
        {

        }

        /// <summary>
        /// Create a DoubleImage by defining a rectangle
        /// </summary>
        public DoubleImage(double[,] imageArray, double horizontalPixelSize, double verticalPixelSize)
        {
            // Only strictly positive sizes pass; zero is rejected, while NaN passes because any
            // comparison with NaN is false.
            if (horizontalPixelSize <= 0)
            {
                throw new System.ArgumentException(locals.PIXEL_SIZE_MUST_BE_GREATER_THAN_0, "horizontalPixelSize");
            }

            if (verticalPixelSize <= 0)
            {
                throw new System.ArgumentException(locals.PIXEL_SIZE_MUST_BE_GREATER_THAN_0, "verticalPixelSize");
            }

            m_ImageArray = imageArray;
            m_VerticalPixelSize = verticalPixelSize;
            m_HorizontalPixelSize = horizontalPixelSize;
        }
        #endregion

        #region IDoubleImage
        public Bitmap GenerateBitMap()
        {
            // A new renderer is built on each call from the grid alone, so the pixel sizes have no
            // effect on the bitmap.
            return new DoubleArrayBitMapRenderer(m_ImageArray, ImageFormat.Png).Bitmap;
        }
        #endregion
    }
}
