/*
 * Planar triangle given by three coordinate vertices.
 */
namespace PointsLib.Triangulations
{
    public interface I2DTriangle
    {
        I2DCoordinate Vertex1 { get; }
        I2DCoordinate Vertex2 { get; }
        I2DCoordinate Vertex3 { get; }
    }
}
