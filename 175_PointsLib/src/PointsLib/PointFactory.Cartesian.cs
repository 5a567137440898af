using MathsLib;

namespace PointsLib
{
    // The Cartesian constructors of PointFactory (the spherical one is in PointFactory.cs).
    public partial class PointFactory
    {
        public static I3DCoordinate Create3DCartesian(double x, double y, double z) => new Point3D(new Vector3d(x, y, z));

        public static I3DCoordinate Create3DCartesian(Vector3d vector) => new Point3D(vector);

        /// <summary>The point at the vector part (x, y, z) of the quaternion.</summary>
        public static I3DCoordinate Create3DCartesian(Quaternion quaternion) => new Point3D(new Vector3d(quaternion.X, quaternion.Y, quaternion.Z));
    }
}
