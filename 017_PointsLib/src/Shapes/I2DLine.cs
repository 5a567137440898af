/*
 * Planar line from Start to End with a shortest-distance query from a coordinate.
 */
namespace PointsLib.Shapes
{
    public interface I2DLine
    {
        I2DCoordinate Start { get; }
        I2DCoordinate End { get; }

        double ShortestDistanceToLineFrom(I2DCoordinate coordinate);
    }
}
