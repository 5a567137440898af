/*
 * Triangles of type T together with a projection between 2D and 3D points.
 */
using System.Collections.Generic;

namespace PointsLib.Triangulations
{
    public interface ITriangulation<T> where T : ITriangle
    {
        IProjection<I2DCoordinate, I3DCoordinate> TriangulablePointSet { get; }
        IEnumerable<T> Triangles { get; }
    }
}
