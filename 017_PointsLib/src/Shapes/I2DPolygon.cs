/*
 * Planar polygon exposing read-only collections of its vertices, edges and triangles.
 */
using PointsLib.Triangulations;
using System.Collections.Generic;

namespace PointsLib.Shapes
{
    public interface I2DPolygon
    {
        IReadOnlyCollection<I2DCoordinate> Vertices { get; }
        IReadOnlyCollection<I2DLine> Edges { get; }
        IReadOnlyCollection<I2DTriangle> Triangles { get; }
    }
}
