using MathsLib;

namespace PointsLib.Monitoring
{
    // The constructor of MonitoringPoint3D (its members are in MonitoringPoint3D.cs).
    public partial class MonitoringPoint3D
    {
        public MonitoringPoint3D(Vector3d vector) : base(vector)
        {
            this.vector = vector;
        }
    }
}
