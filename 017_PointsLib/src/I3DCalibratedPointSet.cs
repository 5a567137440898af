/*
 * 3D point set with settable scaling, rotation, translation and combined transformation matrix,
 * plus a separate uncalibrated set.
 */
using MathsLib;

namespace PointsLib
{
    public interface I3DCalibratedPointSet<T> : I3DPointSet<T> where T : I3DCoordinate
    {
        double Scaling { get; set; }
        RealMatrix RotationMatrix { get; set; }
        Vector3d Translation { get; set; }
        RealMatrix TransformationMatrix { get; set; }
        I3DPointSet<T> UncalibratedSet { get; }
    }
}
