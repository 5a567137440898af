/*
 * 3D point set that also reports a volume as a double.
 */
using MathsLib;

namespace PointsLib
{
    public interface I3DVoluminousPointSet<T> : I3DPointSet<T> where T : I3DCoordinate
    {
        double Volume { get; }
    }
}
