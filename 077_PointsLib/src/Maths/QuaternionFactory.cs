using PointsLib;
using MathsLib;

namespace PointsLib.Maths
{
    /// <summary>
    /// Static class that performs rotations using the Quaternion struct
    /// </summary>
    public static class QuaternionFactory
    {
        public static I3DCoordinate RotatePointAboutAxis(I3DCoordinate point, Vector3d axis, Angle theta)
        {
            // standard rotation is of the form: p' = qpq*, where q is the quaternion of rotation
            // q = cos(theta/2) + sin(theta/2) *axis
            Quaternion q = Quaternion.RotationQuaternion(axis, theta);
            // The point becomes a pure quaternion with zero scalar part, so the rotated result's
            // vector part is the rotated point.
            Quaternion p = new Quaternion(0, point.X, point.Y, point.Z);

            // Conjugating by the unit quaternion q applies q p q*, rotating the point by theta
            // about the axis.
            p.ConjugateBy(q);
            return CoordinateFactory.Create3DCartesian(p);
        }
    }
}
