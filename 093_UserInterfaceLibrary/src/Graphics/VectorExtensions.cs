using MathsLib;
using OpenTK.Mathematics;
using PointsLib.Maths;

namespace UserInterfaceLibrary.Graphics
{
    /// <summary>
    /// Conversions between the library's vectors and transforms and the OpenGL maths types.
    /// </summary>
    public static class VectorExtensions
    {
        public static Vector3 ToOpenTKVector3(Vector3d vector) => new Vector3((float)vector.X, (float)vector.Y, (float)vector.Z);

        /// <summary>
        /// The rigid transform of a row-vector matrix (p ↦ p·M): the upper 3×3 block is the
        /// transposed rotation, the fourth row the translation.
        /// </summary>
        public static RigidTransform ToLibRigidTransform(this Matrix4 matrix)
        {
            // Rotation matrix in column-vector form: R[i, j] = M[j, i].
            double r00 = matrix.M11, r01 = matrix.M21, r02 = matrix.M31;
            double r10 = matrix.M12, r11 = matrix.M22, r12 = matrix.M32;
            double r20 = matrix.M13, r21 = matrix.M23, r22 = matrix.M33;
            double trace = r00 + r11 + r22;
            double w, x, y, z;
            if (trace > 0)
            {
                double s = System.Math.Sqrt(trace + 1.0) * 2;
                w = 0.25 * s; x = (r21 - r12) / s; y = (r02 - r20) / s; z = (r10 - r01) / s;
            }
            else if (r00 > r11 && r00 > r22)
            {
                double s = System.Math.Sqrt(1.0 + r00 - r11 - r22) * 2;
                w = (r21 - r12) / s; x = 0.25 * s; y = (r01 + r10) / s; z = (r02 + r20) / s;
            }
            else if (r11 > r22)
            {
                double s = System.Math.Sqrt(1.0 + r11 - r00 - r22) * 2;
                w = (r02 - r20) / s; x = (r01 + r10) / s; y = 0.25 * s; z = (r12 + r21) / s;
            }
            else
            {
                double s = System.Math.Sqrt(1.0 + r22 - r00 - r11) * 2;
                w = (r10 - r01) / s; x = (r02 + r20) / s; y = (r12 + r21) / s; z = 0.25 * s;
            }
            return RigidTransform.Create(new Vector3d(matrix.M41, matrix.M42, matrix.M43), new Quaternion(w, x, y, z));
        }
    }
}
