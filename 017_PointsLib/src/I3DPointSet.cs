/*
 * Enumerable 3D point set reporting its count, its axis and angular bounds, and the mean and
 * median on each axis. It is covariant in T, so a set of a derived point type can be used where a
 * base point type is expected.
 */
using MathsLib;
using PointsLib.DataStructures;
using System.Collections;
using System.Collections.Generic;

namespace PointsLib
{
    public interface I3DPointSet<out T> : IEnumerable<T> where T : I3DCoordinate
    {
        double MaxX { get; }
        double MinX { get; }
        double MinY { get; }
        double MaxY { get; }
        double MinZ { get; }
        double MaxZ { get; }
        Angle MinTheta { get; }
        Angle MaxTheta { get; }

        Angle MinPhi { get; }
        Angle MaxPhi { get; }
        double MeanX { get; }
        double MeanY { get; }
        double MeanZ { get; }
        double MedianX { get; }
        double MedianY { get; }
        double MedianZ { get; }

        int Count { get; }
        /// <summary>
        /// Returns a spatial tree over the set's points at the given scale, for neighbour and range
        /// queries.
        /// </summary>
        ISpatialTree<T> SpatiallyPartionAtScale(double scale);
    }
}
