/*
 * Builds Point3D coordinates from the zero vector, from three Cartesian components or from an
 * existing Vector3d, and returns them as I3DCoordinate.
 */
using MathsLib;

namespace PointsLib
{
    /// <summary>
    /// Creates plain 3-D coordinates (Point3D).
    /// </summary>
    public static class CoordinateFactory3D
    {
        public static I3DCoordinate createAtOrigin() => new Point3D(Vector3d.Zero);

        public static I3DCoordinate createCartesian(double x, double y, double z) => new Point3D(new Vector3d(x, y, z));

        public static I3DCoordinate createCartesianFromVector(Vector3d vector) => new Point3D(vector);
    }
}
