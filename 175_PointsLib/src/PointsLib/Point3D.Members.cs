using MathsLib;

namespace PointsLib
{
    // The constructor and coordinate members of Point3D (its vector field is in Point3D.cs).
    public partial class Point3D
    {
        public Point3D(Vector3d vector)
        {
            this.vector = vector;
        }

        public double X => vector.X;
        public double Y => vector.Y;
        public double Z => vector.Z;
        public double R => vector.Magnitude;

        /// <summary>
        /// The angle from the +Z axis; the origin has none and gives 90 degrees.
        /// </summary>
        public Angle Theta => R == 0.0 ? Angle.CreateFromDegrees(90.0) : Angle.CreateFromRadians(System.Math.Acos(Z / R));

        /// <summary>
        /// The angle around the Z axis from +X, in the XY plane.
        /// </summary>
        public Angle Phi => Angle.CreateFromRadians(System.Math.Atan2(Y, X));

        public I3DCoordinate AddVector(Vector3d vector) => new Point3D(this.vector + vector);

        public Vector3d AsVector3d() => vector;
    }
}
