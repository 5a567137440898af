/*
 * Monitorable coloured point holding a displacement vector, a reference point and a scanner
 * location, cloneable as IMonitorable or as its own type.
 */
using MathsLib;
using PointsLib.Rendering;

namespace PointsLib.Monitoring
{
    public interface IDisplacedPoint : IMonitorable, IColourable3DPoint, IDeepCloneable3DCoordinate<IMonitorable>, IDeepCloneable3DCoordinate<IDisplacedPoint>
    {
        Vector3d Displacement { get; }

        IMonitorable ReferencePoint { get; }
        I3DCoordinate ScannerLocation { get; }
    }
}
