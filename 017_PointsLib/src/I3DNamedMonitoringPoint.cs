/*
 * Named monitorable point combining 8-bit and 16-bit intensity and colour, deep-cloneable either
 * as IMonitorable or as its own type.
 */
using PointsLib.Monitoring;
using PointsLib.Rendering;

namespace PointsLib
{
    public interface I3DNamedMonitoringPoint : IMonitorable, I3D16BitIntensityPoint, I3DIntensityPoint, IColourable3DPoint, IDeepCloneable3DCoordinate<IMonitorable>, IDeepCloneable3DCoordinate<I3DNamedMonitoringPoint>
    {
        string Name { get; }
    }
}
