using PointsLib.Rendering;

namespace PointsLib.Monitoring
{
    /// <summary>
    /// A point that monitoring works on: 8- and 16-bit intensity, colour, and deep cloning.
    /// </summary>
    public interface IMonitorable : I3DIntensityPoint, I3D16BitIntensityPoint, IColourable3DPoint, IDeepCloneable3DCoordinate<IMonitorable>
    {
    }
}
