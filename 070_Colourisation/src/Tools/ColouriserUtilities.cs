/*
 * Static helpers used by ColouriserBase for each frame and each point. ReadJpeg checks the path
 * and loads the image as 3-channel colour with OpenCV. DeriveImagePoints turns a camera-frame
 * offset into a distance, a polar angle and an azimuth. It then scales these into a pixel column
 * spanning 2π across the width and a pixel row spanning π down the height.
 */
using System;
using GarviTor.Spatial.PointClouds;
using GarviTor.Utilities.FileHandling;
using OpenCvSharp;
using static OpenCvSharp.Cv2;

namespace Colourisation.Tools
{
    public static class ColouriserUtilities
    {
        internal const double s_TwoPi = Math.PI * 2.0;

        public static bool ReadJpeg(string path, Action<string> progressUpdate, out Mat image, out string errorMessage)
        {
            progressUpdate?.Invoke($"Reading camera frame: {path}");

            // On a failed check image is null and errorMessage comes from the validation helper.
            if (!path.ValidateFileForReading("image", out errorMessage))
            {
                image = null;

                return false;
            }

            // Colour mode yields 3-channel BGR, matching the Vec3b reads in ColouriserBase.
            image = ImRead(path, ImreadModes.Color);

            return true;
        }

        /// <summary>
        /// Convenience overload that discards the two angles.
        /// </summary>
        public static void DeriveImagePoints(double dx, double dy, double dz, double imageWidthAngularRatio,
            double imageHeightAngularRatio, out int columnIndex, out int rowIndex, out double distance) =>
            DeriveImagePoints(dx, dy, dz, imageWidthAngularRatio, imageHeightAngularRatio, out columnIndex,
                out rowIndex, out _, out _, out distance);

        public static void DeriveImagePoints(double dx, double dy, double dz, double imageWidthAngularRatio,
            double imageHeightAngularRatio, out int columnIndex, out int rowIndex, out double theta, out double azimuth, out double distance)
        {
            distance = dx.Norm(dy, dz);
            theta = dz.CalculateTheta(distance).Radians;
            azimuth = dx.CalculatePhiEastCounterClockwise(dy).Radians;

            // Change from east counter clockwise to the north clockwise
            azimuth = Math.PI - azimuth;
            if (azimuth >= s_TwoPi)
            {
                // Only happens right near 2pi, and slims down the point column index search by 1.
                azimuth = azimuth - s_TwoPi;
            }

            // Truncates toward zero, e.g. azimuth π with 8000 columns gives column 4000.
            columnIndex = (int) (azimuth * imageWidthAngularRatio);
            // For example, theta π with 4000 rows gives 4000, one past the last row, which the
            // check below pulls back to 3999.
            rowIndex = (int) (theta * imageHeightAngularRatio);

            if (theta == Math.PI)
            {
                // Only happens right near pi, and slims down the point row index search by 1.
                rowIndex -= 1;
            }
        }
    }
}
