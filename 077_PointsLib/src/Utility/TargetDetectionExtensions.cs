using System.Drawing;
using PointsLib.Images.ImageProcessing;

namespace PointsLib.Utility
{
    /// <summary>
    /// This class contains a number of extension methods for the TargetDetection class.
    /// </summary>
    public static class TargetDetectionExtensions
    {
        /// <summary>
        /// Returns a bitmap version of the found targets.
        /// </summary>
        /// <param name="targetDetectionResults"></param>
        /// <returns></returns>
        public static Bitmap GetDetectedTargetsRaster(this TargetDetection targetDetectionResults)
        {
            // Clears any earlier drawing so only this call's overlays appear.
            targetDetectionResults.ResetBitmap();

            if (targetDetectionResults.HaveAnyTargetsBeenFound)
            {
                targetDetectionResults.DrawDetectedCentroidOutlinesOntoRaster(OpenCVColours.Red);
                targetDetectionResults.DrawPointsOntoRaster(targetDetectionResults.Centroids, OpenCVColours.Red, OpenCVShapes.Cross);
            }

            var bmpToReturn = targetDetectionResults.GetBitmap();

            // Clears again so the detection object is left without these overlays for the next
            // draw.
            targetDetectionResults.ResetBitmap();

            return bmpToReturn;
        }

        /// <summary>
        /// Returns the bitmap with the found centroids in red and the loaded points in green with their names.
        /// </summary>
        /// <param name="targetDetectionResults"></param>
        /// <param name="loadedPoints"></param>
        /// <returns></returns>
        public static Bitmap GetDetectedAndLoadedTargetsRaster(this TargetDetection targetDetectionResults, I3DPointSet<I3DNamedMonitoringPoint> loadedPoints)
        {
            // Starts from a cleared raster so overlays from earlier calls are not mixed in.
            targetDetectionResults.ResetBitmap();

            if (targetDetectionResults.HaveAnyTargetsBeenFound)
            {
                targetDetectionResults.DrawPointsOntoRaster(targetDetectionResults.Centroids, OpenCVColours.Red, OpenCVShapes.Cross);
            }

            // Loaded points are drawn even when nothing was detected. The metric returned here is
            // not used.
            targetDetectionResults.DrawNamedPointsOntoRaster(loadedPoints, OpenCVColours.Green, OpenCVShapes.Circle, out var metric);

            var bmpToReturn = targetDetectionResults.GetBitmap();

            // Resets after taking the bitmap so later draws start clean.
            targetDetectionResults.ResetBitmap();

            return bmpToReturn;
        }
    }
}
