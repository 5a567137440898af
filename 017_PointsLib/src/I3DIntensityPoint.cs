/*
 * 3D geo-referenced coordinate with a read-only one-byte intensity ranging from 0 to 255.
 */
using PointsLib.Navigation;

namespace PointsLib
{
    public interface I3DIntensityPoint : I3DCoordinate, IGeoCoordinate
    {
        byte Intensity { get; }
    }
}
