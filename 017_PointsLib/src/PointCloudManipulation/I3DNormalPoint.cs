/*
 * 3D coordinate that wraps an underlying point of type T together with a normal vector.
 */
using MathsLib;
using PointsLib.Navigation;

namespace PointsLib.PointCloudManipulation
{
    public interface I3DNormalPoint<T> : I3DCoordinate, IGeoCoordinate where T : I3DCoordinate
    {
        T Point { get; }
        Vector3d Normal { get; }
    }
}
