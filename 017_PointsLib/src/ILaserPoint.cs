/*
 * Timestamped 3D laser return that is colourable, monitorable and deep-cloneable, with writable
 * amplitude, reflectance, deviation and echo classification.
 */
using PointsLib.Monitoring;
using PointsLib.Rendering;

namespace PointsLib
{
    public interface ILaserPoint : I4DCoordinate, IColourable3DPoint, IMonitorable, IDeepCloneable3DCoordinate<ILaserPoint>
    {
        double Amplitude { get; set; }
        double Reflectance { get; set; }
        double Deviation { get; set; }
        LaserEcho Echo { get; set; }
    }
}
