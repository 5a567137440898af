/*
 * Immutable pair of a reference and a comparison coordinate. The constructor makes no checks, so
 * either may be null.
 */
namespace PointsLib
{
    public class MatchedPoint : IMatchedPoint
    {
        public I3DCoordinate ReferencePoint { get; }

        public I3DCoordinate ComparisonPoint { get; }

        public MatchedPoint(I3DCoordinate referencePoint, I3DCoordinate comparisonPoint)
        {
            ReferencePoint = referencePoint;

            ComparisonPoint = comparisonPoint;
        }
    }
}
