/*
 * Pairs a reference coordinate with a comparison coordinate.
 */
namespace PointsLib
{
    public interface IMatchedPoint
    {
        I3DCoordinate ReferencePoint { get; }
        I3DCoordinate ComparisonPoint { get; }
    }
}
