/*
 * Monitoring point with a fixed name, built from x, y and z by way of a Vector3d.
 */
using MathsLib;
using PointsLib.Monitoring;

namespace PointsLib
{
    public class NamedMonitoringPoint3D : MonitoringPoint3D, I3DNamedMonitoringPoint
    {
        public string Name { get; private set; }

        public NamedMonitoringPoint3D(double x, double y, double z, string name) : base(new Vector3d(x, y, z))
        {
            Name = name;
        }

        /// <summary>
        /// These clones are explicit interface implementations, reachable only through those
        /// interface types. Both keep the name, and DeepCloneAt takes only its coordinates from
        /// coord.
        /// </summary>
        I3DNamedMonitoringPoint IDeepCloneable3DCoordinate<I3DNamedMonitoringPoint>.DeepCloneAt(I3DCoordinate coord) => new NamedMonitoringPoint3D(coord.X, coord.Y, coord.Z, Name);

        I3DNamedMonitoringPoint IDeepCloneable<I3DNamedMonitoringPoint>.DeepClone() => new NamedMonitoringPoint3D(X, Y, Z, Name);
    }
}
