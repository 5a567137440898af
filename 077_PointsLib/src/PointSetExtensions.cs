using System.Collections.Generic;

namespace PointsLib
{
    /// <summary>
    /// Views a sequence of points as a point set.
    /// </summary>
    public static class PointSetExtensions
    {
        /// <summary>
        /// The sequence itself when it already is a point set, otherwise a new point set of its points.
        /// </summary>
        public static I3DPointSet<T> AsI3DPointSet<T>(this IEnumerable<T> points) where T : I3DCoordinate
            => points as I3DPointSet<T> ?? PointSetFactory.CreatePointSet(points);

        /// <summary>
        /// The sequence itself when it already is an indexed point set, otherwise a new indexed point set of its points.
        /// </summary>
        public static I3DIndexedPointSet<T> AsI3DIndexedPointSet<T>(this IEnumerable<T> points) where T : I3DCoordinate
            => points as I3DIndexedPointSet<T> ?? PointSetFactory.CreateIndexedPointSet(points);
    }
}
