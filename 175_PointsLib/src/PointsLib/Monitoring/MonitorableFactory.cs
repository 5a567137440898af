using MathsLib;
using PointsLib.Monitoring;

namespace PointsLib
{
    /// <summary>
    /// Creates monitoring points (MonitoringPoint3D) with zero intensity and colour.
    /// </summary>
    public static class MonitorableFactory
    {
        public static IMonitorable CreateCartesian(double x, double y, double z) => new MonitoringPoint3D(new Vector3d(x, y, z));

        public static IMonitorable CreateCartesian(Vector3d vector) => new MonitoringPoint3D(vector);
    }
}
