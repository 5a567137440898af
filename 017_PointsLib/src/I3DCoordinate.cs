/*
 * 3D geo-coordinate readable as Cartesian X, Y, Z or spherical R, Theta, Phi, convertible to a
 * vector and combinable with one through AddVector.
 */
using MathsLib;
using PointsLib.Navigation;

namespace PointsLib
{
    public interface I3DCoordinate : IGeoCoordinate
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
        double R { get; }
        Angle Theta { get; }
        Angle Phi { get; }
        I3DCoordinate AddVector(Vector3d vector);
        Vector3d AsVector3d();
    }
}
