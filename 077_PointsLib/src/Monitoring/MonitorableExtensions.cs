using System;
using MathsLib;

namespace PointsLib.Monitoring
{
    /// <summary>
    /// This static class contains useful extension functions for <see cref="IMonitorable"/> objects
    /// </summary>
    public static class MonitorableExtensions
    {
        #region MonitoringPoint transformations

        /// <summary>
        /// Rotates the given <paramref name="point_1"/> point by the <paramref name="matrix"/> given
        /// </summary>
        /// <param name="point_1">The point to rotate</param>
        /// <param name="matrix">The matrix by which to rotated the point</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Thrown if any argument is null</exception>
        /// <exception cref="ArgumentException">Thrown if matrix.Rows or matrix.Colums is not 3</exception>
        public static IMonitorable RotateBy(this IMonitorable point_1,RealMatrix matrix)
        {
            // The result is always a new point made from the transformed coordinates, so colour
            // and intensity of the input point are not carried over.
            if (point_1 == null) { throw new ArgumentNullException("point_1"); }
            if (matrix == null) { throw new ArgumentNullException("matrix"); }
            // Only a 3x3 matrix can multiply a three component vector here; any other shape is
            // rejected before the multiplication.
            if (matrix.Columns != 3 || matrix.Rows != 3) { throw new ArgumentException("matrix"); }

            // The matrix is applied on the left, so it acts on the point as a column vector about
            // the origin, not about the point's own centre.
            var resultant = matrix * point_1.AsVector3d();
            return MonitoringPointFactory.CreateMonitoringPoint(resultant.X, resultant.Y, resultant.Z);
        }

        /// <summary>
        /// Scales the given point
        /// </summary>
        /// <param name="point_1">The point to scale</param>
        /// <param name="scale_x">The x scale factor</param>
        /// <param name="scale_y">The y scale factor</param>
        /// <param name="scale_z">The z scale factor</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="point_1"/> is null</exception>
        public static IMonitorable ScaleBy(this IMonitorable point_1, double scale_x, double scale_y, double scale_z)
        {
            if (point_1 == null) { throw new ArgumentNullException("point_1"); }

            // Each axis is scaled independently about the origin; a factor of zero collapses that
            // axis and a negative factor mirrors it. For example (1, 2, 3) scaled by (2, 1, -1)
            // becomes (2, 2, -3).
            var resultant = new Vector3d(point_1.X * scale_x, point_1.Y * scale_y, point_1.Z * scale_z);
            return MonitoringPointFactory.CreateMonitoringPoint(resultant.X, resultant.Y, resultant.Z);
        }

        /// <summary>
        /// Translates the given point
        /// </summary>
        /// <param name="point_1">The point to translate</param>
        /// <param name="translation">The translation to apply</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Thrown if any argument is null</exception>
        public static IMonitorable TranslateBy(this IMonitorable point_1, Vector3d translation)
        {
            if (point_1 == null) { throw new ArgumentNullException("point_1"); }
            if (translation == null) { throw new ArgumentNullException("translation"); }

            // The translation is added component by component, so (1, 2, 3) moved by (0.5, 0, -1)
            // becomes (1.5, 2, 2).
            var resultant = point_1.AsVector3d() + translation;
            return MonitoringPointFactory.CreateMonitoringPoint(resultant.X, resultant.Y, resultant.Z);
        }

        #endregion MonitoringPoint transformations
    }
}
