/*
 * 3D geo-referenced coordinate with a read-only 16-bit intensity ranging from 0 to 65535.
 */
using PointsLib.DataStructures;
using PointsLib.Navigation;

namespace PointsLib
{
    public interface I3D16BitIntensityPoint : I3DCoordinate, IGeoCoordinate
    {
        ushort Intensity16 { get; }
    }
}
