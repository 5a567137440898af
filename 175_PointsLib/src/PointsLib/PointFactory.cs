/*
 * Builds a Point3D from spherical polar values, with theta measured from +z and phi around it;
 * theta 90° and phi 0 give (r, 0, 0).
 */
using System;
using MathsLib;

namespace PointsLib
{
    [Serializable()]
    public partial class PointFactory
    {
        public static I3DCoordinate Create3DSphericalPolar(double r, Angle theta, Angle phi)
        {
            var x = r * Math.Sin(theta.InRadians) * Math.Cos(phi.InPositiveRadians);
            var y = r * Math.Sin(theta.InRadians) * Math.Sin(phi.InPositiveRadians);
            var z = r * Math.Cos(theta.InRadians);
            return new Point3D(new Vector3d(x, y, z));
        }
    }
}
