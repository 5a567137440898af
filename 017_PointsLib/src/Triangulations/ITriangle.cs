/*
 * 3D triangle contract: three vertices, also as a sequence, a centre point, area, normal, minimum
 * angle and reversed form. It also tests whether a 2D point lies in the triangle under a given
 * projection.
 */
using MathsLib;
using System.Collections.Generic;

namespace PointsLib.Triangulations
{
    public interface ITriangle
    {
        I3DCoordinate Vertex1 { get; }
        I3DCoordinate Vertex2 { get; }
        I3DCoordinate Vertex3 { get; }
        I3DCoordinate CentrePoint { get; }
        IEnumerable<I3DCoordinate> Vertices { get; }

        double Area { get; }
        Vector3d Normal { get; }
        ITriangle Reverse { get; }
        Angle MinAngle { get; }

        bool Is2DPointInTriangle(I2DCoordinate point, IProjection<I2DCoordinate, I3DCoordinate> projection);
    }
}
