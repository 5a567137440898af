/*
 * Turns a Vector3d into a 4x4 translation matrix, builds unit direction vectors from spherical
 * angles, and copies vectors into new instances.
 */
using MathsLib;
using System;

namespace UtilitiesLib.Extensions
{
    public static class Vector3dExtensions
    {
        public static RealMatrix ToTransformationMatrix(this Vector3d value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            var matrix = RealMatrix.CreateIdentity(4);
            matrix[0, 3] = value.X;
            matrix[1, 3] = value.Y;
            matrix[2, 3] = value.Z;

            return matrix;
        }

        public static Vector3d CalculateVector(Angle phi, Angle theta)
        {
            double rho = 1.0;
            // theta is measured from +Z and phi around Z in the XY plane; double values theta =
            // π/2 and phi = 0 give (1, 0, 0).
            var x = rho * Math.Sin((double)theta) * Math.Cos((double)phi);
            var y = rho * Math.Sin((double)theta) * Math.Sin((double)phi);
            var z = rho * Math.Cos((double)theta);

            return new Vector3d(x, y, z).Normalised;
        }

        public static Vector3d Copy(this Vector3d vector)
        {
            return new Vector3d(vector.X, vector.Y, vector.Z);
        }
    }
}
