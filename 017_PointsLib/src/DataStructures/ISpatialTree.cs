/*
 * Spatial index query contract over 3D points: the closest point, optionally within a range, the k
 * nearest neighbours, optionally within distance d, and all points within a range.
 */
using System.Collections.Generic;

namespace PointsLib.DataStructures
{
    public interface ISpatialTree<out T> where T : I3DCoordinate
    {
        T FindClosestPoint(I3DCoordinate point);
        T FindClosestPointWithin(I3DCoordinate point, double range);

        IEnumerable<T> FindKNearestNeighboursTo(I3DCoordinate ply, int k);
        IEnumerable<T> FindKNearestNeighboursToPointWithinD(I3DCoordinate ply, int k, double d);
        IEnumerable<T> FindAllNeighboursWithin(I3DCoordinate point, double range);
    }
}
