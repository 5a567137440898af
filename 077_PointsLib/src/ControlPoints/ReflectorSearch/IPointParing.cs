/*
 * Exposes one numeric difference for a pairing of points, measured however the implementation
 * chooses.
 */
namespace PointsLib.ControlPoints.ReflectorSearch
{
    public interface IPointParing
    {
        double Difference { get; }
    }
}
