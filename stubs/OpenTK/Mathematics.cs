// Stand-in for OpenTK.Mathematics (OpenTK 4): the row-vector matrix and vector types the 3-D viewer
// uses, with OpenGL (right-handed, clip depth -1..1) conventions. Storage and products hand on to
// System.Numerics, which uses the same row-vector convention.
using System;
using System.Numerics;

namespace OpenTK.Mathematics
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        internal System.Numerics.Vector3 AsNumerics => new System.Numerics.Vector3(X, Y, Z);
    }

    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>The row vector times the matrix.</summary>
        public static Vector4 TransformRow(Vector4 vec, Matrix4 matrix)
        {
            var result = System.Numerics.Vector4.Transform(new System.Numerics.Vector4(vec.X, vec.Y, vec.Z, vec.W), matrix.Values);
            return new Vector4(result.X, result.Y, result.Z, result.W);
        }
    }

    public struct Matrix4
    {
        internal Matrix4x4 Values;

        internal Matrix4(Matrix4x4 values)
        {
            Values = values;
        }

        public static Matrix4 Identity => new Matrix4(Matrix4x4.Identity);

        /// <summary>
        /// These element properties are read-only and M14, M24, M34 and M44 are absent, unlike
        /// OpenTK, whose Matrix4 exposes all sixteen elements with setters; the fourth column is
        /// reachable only through Values, from inside this assembly.
        /// </summary>
        public float M11 => Values.M11;
        public float M12 => Values.M12;
        public float M13 => Values.M13;
        public float M21 => Values.M21;
        public float M22 => Values.M22;
        public float M23 => Values.M23;
        public float M31 => Values.M31;
        public float M32 => Values.M32;
        public float M33 => Values.M33;
        public float M41 => Values.M41;
        public float M42 => Values.M42;
        public float M43 => Values.M43;

        public static Matrix4 Mult(Matrix4 left, Matrix4 right) => new Matrix4(left.Values * right.Values);

        public static Matrix4 operator *(Matrix4 left, Matrix4 right) => Mult(left, right);

        /// <summary>The inverse; a singular matrix cannot be inverted.</summary>
        public Matrix4 Inverted()
        {
            if (!Matrix4x4.Invert(Values, out var inverse))
                throw new InvalidOperationException("Matrix is singular and cannot be inverted.");
            return new Matrix4(inverse);
        }

        public static Matrix4 CreateOrthographicOffCenter(float left, float right, float bottom, float top, float depthNear, float depthFar)
        {
            float invRL = 1.0f / (right - left);
            float invTB = 1.0f / (top - bottom);
            float invFN = 1.0f / (depthFar - depthNear);
            var m = Matrix4x4.Identity;
            m.M11 = 2 * invRL;
            m.M22 = 2 * invTB;
            m.M33 = -2 * invFN;
            m.M41 = -(right + left) * invRL;
            m.M42 = -(top + bottom) * invTB;
            m.M43 = -(depthFar + depthNear) * invFN;
            return new Matrix4(m);
        }

        public static Matrix4 CreateOrthographic(float width, float height, float depthNear, float depthFar)
            => CreateOrthographicOffCenter(-width / 2, width / 2, -height / 2, height / 2, depthNear, depthFar);

        /// <summary>A perspective projection with vertical field of view fovy (radians).</summary>
        public static Matrix4 CreatePerspectiveFieldOfView(float fovy, float aspect, float depthNear, float depthFar)
        {
            if (fovy <= 0 || fovy > Math.PI)
                throw new ArgumentOutOfRangeException(nameof(fovy));
            if (aspect <= 0)
                throw new ArgumentOutOfRangeException(nameof(aspect));
            if (depthNear <= 0)
                throw new ArgumentOutOfRangeException(nameof(depthNear));
            if (depthFar <= 0)
                throw new ArgumentOutOfRangeException(nameof(depthFar));
            // OpenTK also throws ArgumentOutOfRangeException when depthNear is not less than
            // depthFar; this stub has no such check. Equal depths divide by zero in M33 and M43,
            // giving infinite entries. A near plane beyond the far one gives an inverted depth
            // mapping instead of an exception.
            float yMax = depthNear * (float)Math.Tan(0.5f * fovy);
            float xMax = yMax * aspect;
            var m = new Matrix4x4();
            m.M11 = depthNear / xMax;
            m.M22 = depthNear / yMax;
            m.M33 = -(depthFar + depthNear) / (depthFar - depthNear);
            m.M34 = -1;
            m.M43 = -(2.0f * depthFar * depthNear) / (depthFar - depthNear);
            return new Matrix4(m);
        }

        /// <summary>The view matrix of a camera at eye looking at target with the given up direction.</summary>
        public static Matrix4 LookAt(Vector3 eye, Vector3 target, Vector3 up)
        {
            var z = System.Numerics.Vector3.Normalize(eye.AsNumerics - target.AsNumerics);
            var x = System.Numerics.Vector3.Normalize(System.Numerics.Vector3.Cross(up.AsNumerics, z));
            var y = System.Numerics.Vector3.Normalize(System.Numerics.Vector3.Cross(z, x));
            var e = eye.AsNumerics;
            return new Matrix4(new Matrix4x4(
                x.X, y.X, z.X, 0,
                x.Y, y.Y, z.Y, 0,
                x.Z, y.Z, z.Z, 0,
                -System.Numerics.Vector3.Dot(x, e), -System.Numerics.Vector3.Dot(y, e), -System.Numerics.Vector3.Dot(z, e), 1));
        }
    }
}
