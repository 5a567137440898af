/*
 * Converts 3D points into PointDataContainer values for rendering. Coordinates are narrowed to
 * float and each colour channel is divided by 255, so 255 becomes 1.0 and 128 about 0.502. The
 * colour comes either from the point itself or from a given System.Drawing.Color.
 */
using PointsLib;
using UserInterfaceLibrary._3DViewer;
using PointsLib.Rendering;

namespace UserInterfaceLibrary.Extensions
{
    public static class PointExtensions
    {
        public static PointDataContainer ToPointDataContainer<T>(this T point)
            where T : IColourable3DPoint
        {
            return new PointDataContainer((float)point.X, (float)point.Y, (float)point.Z, point.Red / 255f, point.Green / 255f, point.Blue / 255f, point.Alpha / 255f);
        }

        public static PointDataContainer ToPointDataContainer<T>(this T point, System.Drawing.Color colour)
            where T : I3DCoordinate
        {
            return new PointDataContainer((float)point.X, (float)point.Y, (float)point.Z, colour.R / 255f, colour.G / 255f, colour.B / 255f, colour.A / 255f);
        }
    }
}
