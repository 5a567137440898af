using OpenCvSharp;
using PointsLib.Utility;
using System;

namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Shared helpers for colour conversion, drawing and coordinate swapping between this library
    /// and OpenCV.
    /// </summary>
    public static class OpenCVSharedMethods
    {
        #region Public types
        public enum ImageColourType { Grey, RGB, RGBA }
        #endregion


        #region Conversion methods

        /// <summary>
        /// Convert the <see cref="I2DCoordinate"/> into the <see cref="Point2d"/> type.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static OpenCvSharp.Point2d ConvertToPoint2d(this I2DCoordinate point)
        {
            // X and Y are swapped because library X is the image row and OpenCV X is the column.
            return new OpenCvSharp.Point2d(point.Y, point.X);
        }

        /// <summary>
        /// Convert a <see cref="Point2d"/> to a <see cref="PointXY"/>.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static PointXY ConvertToPointXY(OpenCvSharp.Point2d value)
        {
            // Swaps back, so this undoes ConvertToPoint2d.
            return new PointXY(value.Y, value.X);
        }

        /// <summary>
        /// Convert row and column index into a <see cref="PointXY"/>.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public static PointXY ConvertToPointXY(int row, int column)
        {
            // Column becomes X and row becomes Y, unlike the swap above.
            return new PointXY(column, row);
        }
        #endregion


        #region Drawing points

        /// <summary>
        /// Draw a cross at the given <see cref="Point"/>.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="point"></param>
        /// <param name="colour"></param>
        /// <param name="thickness"></param>
        /// <param name="radius"></param>
        public static void DrawCross(ref Mat image, OpenCvSharp.Point2d point, OpenCvSharp.Scalar colour, int thickness = 1, int radius = 6)
        {
            // Coordinates are truncated to whole pixels; the cross arms reach the given radius on
            // each side of the point.
            image.Line((int)point.X + radius, (int)point.Y, (int)point.X - radius, (int)point.Y, colour, thickness);
            image.Line((int)point.X, (int)point.Y + radius, (int)point.X, (int)point.Y - radius, colour, thickness);
        }

        /// <summary>
        /// Draw a circle at the given <see cref="Point"/>.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="point"></param>
        /// <param name="colour"></param>
        /// <param name="thickness"></param>
        /// <param name="radius"></param>
        public static void DrawCircle(ref Mat image, OpenCvSharp.Point2d point, OpenCvSharp.Scalar colour, int thickness = 1, int radius = 6)
        {
            image.Circle(new OpenCvSharp.Point(point.X, point.Y), radius, colour, thickness);
        }
        #endregion


        #region Colour type conversions

        /// <summary>
        /// Convert the image to a <see cref="ImageColourType"/>.
        /// </summary>
        /// <param name="convertedImage"></param>
        /// <returns></returns>
        public static bool ConvertImageColourType(this Mat src, out Mat convertedImage, ImageColourType convertToType)
        {
            ColorConversionCodes? colourConversion = null;

            var imageType = GetImageColourType(src);
            if (imageType == null)
            {
                convertedImage = null;
                return false;
            }
            else if (imageType == convertToType)//if the image is already of the requested type
            {
                // A clone is returned so the caller can change the result without affecting the
                // source.
                convertedImage = src.Clone();
                return true;
            }

            switch (convertToType)
            {
                case ImageColourType.Grey:
                    {
                        if (imageType.Value == ImageColourType.RGB)
                        {
                            colourConversion = ColorConversionCodes.BGR2GRAY;
                        }
                        else if (imageType.Value == ImageColourType.RGBA)
                        {
                            colourConversion = ColorConversionCodes.BGRA2GRAY;
                        }
                        break;
                    }
                case ImageColourType.RGB:
                    {
                        if (imageType.Value == ImageColourType.Grey)
                        {
                            colourConversion = ColorConversionCodes.GRAY2BGR;
                        }
                        else if (imageType.Value == ImageColourType.RGBA)
                        {
                            colourConversion = ColorConversionCodes.BGRA2BGR;
                        }
                        break;
                    }
                case ImageColourType.RGBA:
                    {
                        if (imageType.Value == ImageColourType.RGB)
                        {
                            colourConversion = ColorConversionCodes.BGR2BGRA;
                        }
                        else if (imageType.Value == ImageColourType.Grey)
                        {
                            colourConversion = ColorConversionCodes.GRAY2BGRA;
                        }
                        break;
                    }
            }

            // Null is reached only when there is no conversion between the two types, which the
            // switch covers for all pairs of distinct types.
            if (colourConversion == null)
            {
                convertedImage = null;
                return false;
            }

            convertedImage = src.CvtColor((ColorConversionCodes)colourConversion);
            return true;
        }

        /// <summary>
        /// Convert the image to <see cref="ImageColourType.Grey"/> then convert it to <see cref="ImageColourType.RGB"/>.
        /// </summary>
        /// <param name="grey"></param>
        /// <returns></returns>
        public static bool ConvertToGreyscaleWithRGBChannels(this Mat src, out Mat grey)
        {
            // Colour detail is removed first, and three channels are restored so coloured markers
            // can still be drawn.
            if (!src.ConvertImageColourType(out grey, ImageColourType.Grey))
            {
                return false;
            }

            grey = grey.CvtColor(ColorConversionCodes.GRAY2BGR);
            return true;
        }

        /// <summary>
        /// Convert an internal colour type <see cref="OpenCVColours"/> into a <see cref="Scalar"/>.
        /// </summary>
        /// <param name="colour"></param>
        /// <returns></returns>
        public static OpenCvSharp.Scalar ConvertToInternalOpenCVColourType(OpenCVColours colour)
        {
            switch (colour)
            {
                case OpenCVColours.Red: return OpenCvSharp.Scalar.Red;
                case OpenCVColours.Blue: return OpenCvSharp.Scalar.Blue;
                // Lime is used because it is full-intensity green in OpenCV's colours.
                case OpenCVColours.Green: return OpenCvSharp.Scalar.Lime;
                default: return OpenCvSharp.Scalar.White;
            }
        }

        /// <summary>
        /// Get the image colour type.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private static OpenCVSharedMethods.ImageColourType? GetImageColourType(Mat image)
        {
            switch (image.Channels())
            {
                case 1: return OpenCVSharedMethods.ImageColourType.Grey;
                case 3: return OpenCVSharedMethods.ImageColourType.RGB;
                case 4: return OpenCVSharedMethods.ImageColourType.RGBA;    
                // Any channel count other than 1, 3 or 4 is unsupported, and conversion then
                // fails.
                default: return null;
            }
        }
        #endregion
    }
}
