/*
 * 3D point whose coordinates are held in a readonly Vector3d. It exposes spherical values: R is
 * the vector magnitude, Theta is the angle from the Z axis and Phi is the azimuth from Atan2.
 * AddVector returns a new point instead of moving this one.
 */
using MathsLib;
using PointsLib.Navigation;

namespace PointsLib
{
    public class PointXYZ : I3DCoordinate, IGeoCoordinate
    {
        private readonly Vector3d _vector;

        public double X => _vector.X;

        public double Y => _vector.Y;
        
        public double Z => _vector.Z;

        public double R => _vector.Magnitude;

        /// <summary>
        /// At the origin, Z / R would divide by zero, so Theta is fixed at 90 degrees there.
        /// </summary>
        public Angle Theta => R == 0.0 ? Angle.CreateFromDegrees(90.0d) : (Angle)System.Math.Acos(Z / R);

        public Angle Phi => System.Math.Atan2(Y, X);

        public PointXYZ(double p_x, double p_y, double p_z) => _vector = new Vector3d(p_x, p_y, p_z);

        public PointXYZ(Vector3d vector) => this._vector = vector;

        I3DCoordinate I3DCoordinate.AddVector(Vector3d b) => AddVector(b);
        
        public PointXYZ AddVector(Vector3d b) => new PointXYZ(this._vector + b);

        public Vector3d AsVector3d() => this._vector;

        public override string ToString() => "{ " + X.ToString() + "\n" + "  " + Y.ToString() + "\n" + "  " + Z.ToString() + " }";
    }
}
