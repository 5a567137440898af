/*
 * Provides two small matrix types and one extension for the 3D transforms. Mat3 is a row-major 3x3
 * matrix: Transform, Transform2 and Product(Vector3D) all compute M·v, and FromZXZ and GetZXZ
 * convert between the matrix and Z-X-Z Euler angles in degrees. Mat4 is a frame made of an origin
 * and three axis vectors. Its Transform dots a vector with each axis and then adds the origin,
 * while Transform3 subtracts the origin first. FromEulerAngles fills Mat4 with the same Z-X-Z
 * rotation that Mat3.FromZXZ builds, and InverseTransformMatrix produces the frame that undoes
 * Transform when the axes are orthonormal.
 */
using System;
using System.Windows.Media.Media3D;

namespace GarroDex.Presentation.EightAxis
{
    public class Mat3
    {
        private const double DEG2RAD = Math.PI / 180.0;

        /// <summary>
        /// Row-major storage: the first digit is the row and the second the column, so M12 is row
        /// 1, column 2.
        /// </summary>
        public double M11, M12, M13, M21, M22, M23, M31, M32, M33;

        /// <summary>
        /// Each axis property reads or writes a column, so xAxis is (M11, M21, M31).
        /// </summary>
        public Vector3D xAxis { get => new Vector3D(M11, M21, M31); set { M11 = value.X; M21 = value.Y; M31 = value.Z; } }
        public Vector3D yAxis { get => new Vector3D(M12, M22, M32); set { M12 = value.X; M22 = value.Y; M32 = value.Z; } }
        public Vector3D zAxis { get => new Vector3D(M13, M23, M33); set { M13 = value.X; M23 = value.Y; M33 = value.Z; } }
        
        /// <summary>
        /// Only the diagonal is set; the off-diagonal fields keep their default of 0, which gives
        /// the identity.
        /// </summary>
        public Mat3()
        {
            this.M11 = 1.0;
            this.M22 = 1.0;
            this.M33 = 1.0;
        }
        public Mat3(double m11, double m12, double m13,
                          double m21, double m22, double m23,
                          double m31, double m32, double m33)
        {
            this.M11 = m11;
            this.M12 = m12;
            this.M13 = m13;
            this.M21 = m21;
            this.M22 = m22;
            this.M23 = m23;
            this.M31 = m31;
            this.M32 = m32;
            this.M33 = m33;
        }
        /// <summary>
        /// The three vectors become the columns of the matrix, not its rows.
        /// </summary>
        public Mat3(Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
        {
            this.xAxis = xAxis;
            this.yAxis = yAxis;
            this.zAxis = zAxis;
        }

        // Copy constructor
        public Mat3(Mat3 a)
        {
            this.M11 = a.M11;
            this.M12 = a.M12;
            this.M13 = a.M13;
            this.M21 = a.M21;
            this.M22 = a.M22;
            this.M23 = a.M23;
            this.M31 = a.M31;
            this.M32 = a.M32;
            this.M33 = a.M33;
        }
        /// <summary>
        /// Overwrites this instance in place, so every holder of this reference sees the new
        /// values.
        /// </summary>
        public void Copy(Mat3 a)
        {
            this.M11 = a.M11;
            this.M12 = a.M12;
            this.M13 = a.M13;
            this.M21 = a.M21;
            this.M22 = a.M22;
            this.M23 = a.M23;
            this.M31 = a.M31;
            this.M32 = a.M32;
            this.M33 = a.M33;
        }
        public void SetToIdentity()
        {
            this.M11 = 1;
            this.M12 = 0;
            this.M13 = 0;
            this.M21 = 0;
            this.M22 = 1;
            this.M23 = 0;
            this.M31 = 0;
            this.M32 = 0;
            this.M33 = 1;
        }
        /// <summary>
        /// Computes M·A, one row of M dotted with A per component; Transform2 and Product(Vector3D)
        /// give the same result.
        /// </summary>
        public Vector3D Transform(Vector3D A)
        {
            return new Vector3D()
            {
                X = A.X * M11 + A.Y * M12 + A.Z * M13,
                Y = A.X * M21 + A.Y * M22 + A.Z * M23,
                Z = A.X * M31 + A.Y * M32 + A.Z * M33
            };
        }
        public Vector3D Transform2(Vector3D A)
        {
            return new Vector3D()
            {
                X = M11 * A.X + M12 * A.Y + M13 * A.Z,
                Y = M21 * A.X + M22 * A.Y + M23 * A.Z,
                Z = M31 * A.X + M32 * A.Y + M33 * A.Z
            };
        }
        /// <summary>
        /// Reads only A[0] to A[2]. A shorter array throws, and any extra elements are ignored.
        /// </summary>
        public Vector3D Transform2(double[] A)
        {
            return new Vector3D()
            {
                X = M11 * A[0] + M12 * A[1] + M13 * A[2],
                Y = M21 * A[0] + M22 * A[1] + M23 * A[2],
                Z = M31 * A[0] + M32 * A[1] + M33 * A[2]
            };
        }
        /// <summary>
        /// Returns a new matrix and leaves this one unchanged; for a pure rotation the transpose is
        /// also its inverse.
        /// </summary>
        public Mat3 Transpose()
        {
            return new Mat3()
            {
                M11 = M11,
                M12 = M21,
                M13 = M31,
                M21 = M12,
                M22 = M22,
                M23 = M32,
                M31 = M13,
                M32 = M23,
                M33 = M33
            };
        }

        /// <summary>
        /// Computes this·A. Inside the object initializer, an unqualified name on the right side
        /// such as M11 still means this.M11, because the new object's members are only assigned.
        /// Applied to a vector, A acts first and this acts second.
        /// </summary>
        public Mat3 Product(Mat3 A)
        {
            return new Mat3()
            {
                M11 = this.M11 * A.M11 + this.M12 * A.M21 + this.M13 * A.M31,
                M12 = M11 * A.M12 + M12 * A.M22 + M13 * A.M32,
                M13 = M11 * A.M13 + M12 * A.M23 + M13 * A.M33,

                M21 = M21 * A.M11 + M22 * A.M21 + M23 * A.M31,
                M22 = M21 * A.M12 + M22 * A.M22 + M23 * A.M32,
                M23 = M21 * A.M13 + M22 * A.M23 + M23 * A.M33,

                M31 = M31 * A.M11 + M32 * A.M21 + M33 * A.M31,
                M32 = M31 * A.M12 + M32 * A.M22 + M33 * A.M32,
                M33 = M31 * A.M13 + M32 * A.M23 + M33 * A.M33
            };
        }

        public Vector3D Product(Vector3D input)
        {
            return new Vector3D()
            {
                X = this.M11 * input.X + this.M12 * input.Y + this.M13 * input.Z,
                Y = this.M21 * input.X + this.M22 * input.Y + this.M23 * input.Z,
                Z = this.M31 * input.X + this.M32 * input.Y + this.M33 * input.Z
            };
        }
        /// <summary>
        /// Uses exact floating-point equality, so an entry that is off by even 1e-16 makes this
        /// return false.
        /// </summary>
        public bool IsIdentity()
        {
            return (0 == this.M11 - 1) && (0 == M12) && (0 == M13) &&
                    (0 == M21) && (0 == M22 - 1) && (0 == M23) &&
                    (0 == M31) && (0 == M32) && (0 == M33 - 1);
        }
        /// <summary>
        /// Indexes 0 to 2 select a row; any other index leaves the matrix unchanged.
        /// </summary>
        public void SetRow(int row, Vector3D v)
        {
            switch (row)
            {
                case 0:
                    M11 = v.X;
                    M12 = v.Y;
                    M13 = v.Z;
                    break;
                case 1:
                    M21 = v.X;
                    M22 = v.Y;
                    M23 = v.Z;
                    break;
                case 2:
                    M31 = v.X;
                    M32 = v.Y;
                    M33 = v.Z;
                    break;
            }
        }
        public void SetColumn(int column, Vector3D v)
        {
            switch (column)
            {
                case 0:
                    M11 = v.X;
                    M21 = v.Y;
                    M31 = v.Z;
                    break;

                case 1:
                    M12 = v.X;
                    M22 = v.Y;
                    M32 = v.Z;
                    break;

                case 2:
                    M13 = v.X;
                    M23 = v.Y;
                    M33 = v.Z;
                    break;
            }
        }

        /// <summary>
        /// For any index other than 0 to 2 this returns a one-element array holding 0 instead of
        /// three values.
        /// </summary>
        public double[] GetCol(int column)
        {
            switch (column)
            {
                case 0:
                    return new double[3] { M11, M21, M31 };
                case 1:
                    return new double[3] { M12, M22, M32 };
                case 2:
                    return new double[3] { M13, M23, M33 };
            }
            return new double[1];
        }
        /// <summary>
        /// Takes its angles in radians with no conversion, unlike FromZXZ and Rotate, which take
        /// degrees; M32 is always 0.
        /// </summary>
        public void FromThetaPhi(double dTheta, double dPhi)
        {
            double S1 = Math.Sin(dPhi),
            C1 = Math.Cos(dPhi),
            S2 = Math.Sin(dTheta),
            C2 = Math.Cos(dTheta);

            M11 = C2 * C1; M12 = S2; M13 = -C2 * S1;

            M21 = -S2 * C1; M22 = C2; M23 = S2 * S1;

            M31 = S1; M32 = 0; M33 = C1;
        }
        /// <summary>
        /// Expects at least three angles in degrees. The entries equal Rz(A)·Rx(B)·Rz(C): for
        /// example, B = 0 reduces the matrix to a single Z rotation by A + C.
        /// </summary>
        public void FromZXZ(double[] dElements)
        {
            const double DEG2RAD = Math.PI / 180;

            double dA = dElements[0] * DEG2RAD,
            dB = dElements[1] * DEG2RAD,
            dC = dElements[2] * DEG2RAD,
            S1 = Math.Sin(dA),
            C1 = Math.Cos(dA),
            S2 = Math.Sin(dB),
            C2 = Math.Cos(dB),
            S3 = Math.Sin(dC),
            C3 = Math.Cos(dC);

            M11 = C1 * C3 - C2 * S1 * S3;
            M12 = -C1 * S3 - C2 * C3 * S1;
            M13 = S1 * S2;

            M21 = C3 * S1 + C1 * C2 * S3;
            M22 = C1 * C2 * C3 - S1 * S3;
            M23 = -C1 * S2;

            M31 = S2 * S3;
            M32 = C3 * S2;
            M33 = C2;
        }
        /// <summary>
        /// Inverts FromZXZ into dValues, which needs at least three slots. For a middle angle
        /// strictly between 0 and 180 degrees, {30, 45, 60} comes back as {30, 45, 60}.
        /// </summary>
        public void GetZXZ(double[] dValues)
        {
            const double RAD2DEG = 180 / Math.PI;

            // When M33 reaches ±1 the two Z rotations share an axis, so the first angle is forced
            // to 0 and the combined turn goes into the third. For example, {30, 0, 60} returns {0,
            // 0, 90}, and {30, 180, 60} returns {0, 180, 30}, because M21 is negated when M33 is
            // negative.
            if (Math.Abs(M33) >= 1)
            {
                dValues[0] = 0;
                dValues[1] = M33 < 0 ? 180 : 0;
                dValues[2] = Math.Atan2(M33 < 0 ? -M21 : M21, M11) * RAD2DEG;
            }
            else
            {
                // Atan2 of (sinA·sinB, cosA·sinB) recovers A because sinB > 0 here, and Acos
                // limits the middle angle to 0 to 180 degrees.
                dValues[0] = Math.Atan2(M13, -M23) * RAD2DEG;
                dValues[1] = Math.Acos(M33) * RAD2DEG;
                dValues[2] = Math.Atan2(M31, M32) * RAD2DEG;
            }
        }
        /// <summary>
        /// Replaces the whole matrix with one elemental rotation in degrees instead of composing
        /// with the current contents. A col of 0 rotates about X, 1 about Y, and any other value,
        /// including a negative one, about Z.
        /// </summary>
        public void Rotate(int col, double angle)
        {
            double S1 = Math.Sin(angle * DEG2RAD);
            double C1 = Math.Cos(angle * DEG2RAD);

            if (col == 0)
            {
                M11 = 1; M12 = 0; M13 = 0;
                M21 = 0; M22 = C1; M23 = -S1;
                M31 = 0; M32 = S1; M33 = C1;
            }
            else if (col == 1)
            {
                M11 = C1; M12 = 0; M13 = S1;
                M21 = 0; M22 = 1; M23 = 0;
                M31 = -S1; M32 = 0; M33 = C1;
            }
            else
            {
                M11 = C1; M12 = -S1; M13 = 0;
                M21 = S1; M22 = C1; M23 = 0;
                M31 = 0; M32 = 0; M33 = 1;
            }
        }
    }

    /// <summary>
    /// A frame that carries its own origin; every method reads or writes the four vectors below as
    /// a whole.
    /// </summary>
    public class Mat4
    {

        const double DEG2RAD = Math.PI / 180.0;

        // Tensor
        public Vector3D Origin;
        /// <summary>
        /// In Transform each axis acts as a row of the rotation, because v.X is xAxis·Vec; Mat3's
        /// xAxis property instead reads a column.
        /// </summary>
        public Vector3D xAxis;
        public Vector3D yAxis;
        public Vector3D zAxis;

        #region TMat4
        /// <summary>
        /// Starts as the world frame, with the axes along X, Y and Z and the origin at zero.
        /// </summary>
        public Mat4()
        {
            Origin = new Vector3D(0, 0, 0);
            xAxis = new Vector3D(1, 0, 0);
            yAxis = new Vector3D(0, 1, 0);
            zAxis = new Vector3D(0, 0, 1);
        }

        // Copy constructor
        public Mat4(Mat4 a)
        {
            this.Origin = a.Origin;
            this.xAxis = a.xAxis;
            this.yAxis = a.yAxis;
            this.zAxis = a.zAxis;
        }
        /// <summary>
        /// Vector3D is a struct, so the values are copied, and later changes to a's fields do not
        /// reach this frame.
        /// </summary>
        public void Copy(Mat4 a)
        {
            this.Origin = a.Origin;
            this.xAxis = a.xAxis;
            this.yAxis = a.yAxis;
            this.zAxis = a.zAxis;
        }
        /// <summary>
        /// Builds an orthonormal frame. The X axis points exactly toward PtOnX, and PtOnXY only
        /// decides which side of X the Y axis lies on.
        /// </summary>
        public void From3Points(Vector3D origin, Vector3D PtOnX, Vector3D PtOnXY)
        {

            this.Origin = origin;
            this.xAxis = PtOnX - Origin;
            this.yAxis = PtOnXY - Origin;
            // Z must be computed from the raw second vector before Y is rebuilt as Z×X. That order
            // makes Y perpendicular to X, and collinear points leave Z as a zero vector.
            this.zAxis = Vector3D.CrossProduct(xAxis, yAxis);
            this.yAxis = Vector3D.CrossProduct(zAxis, xAxis);

            xAxis.Normalize();
            yAxis.Normalize();
            zAxis.Normalize();
        }
        private void Unitize()
        {
            this.Origin.X = this.Origin.Y = this.Origin.Z = 0;
            this.xAxis.X = 1;
            this.xAxis.Y = 0;
            this.xAxis.Z = 0;
            this.yAxis.X = 0;
            this.yAxis.Y = 1;
            this.yAxis.Z = 0;
            this.zAxis.X = 0;
            this.zAxis.Y = 0;
            this.zAxis.Z = 1;
        }
        /// <summary>
        /// Angles are in degrees. Each axis receives a row of the Mat3.FromZXZ matrix, so
        /// Transform(p, false) returns R·p plus (X, Y, Z).
        /// </summary>
        public void FromEulerAngles(double X, double Y, double Z, double A, double B, double C)
        {
            double ca = Math.Cos(A * DEG2RAD),
            cb = Math.Cos(B * DEG2RAD),
            cc = Math.Cos(C * DEG2RAD),
            sa = Math.Sin(A * DEG2RAD),
            sb = Math.Sin(B * DEG2RAD),
            sc = Math.Sin(C * DEG2RAD);

            xAxis.X = ca * cc - cb * sa * sc;
            yAxis.X = cc * sa + ca * cb * sc;
            zAxis.X = sb * sc;

            xAxis.Y = -ca * sc - cb * cc * sa;
            yAxis.Y = ca * cb * cc - sa * sc;
            zAxis.Y = cc * sb;

            xAxis.Z = sa * sb;
            yAxis.Z = -ca * sb;
            zAxis.Z = cb;

            this.Origin.X = X;
            this.Origin.Y = Y;
            this.Origin.Z = Z;
        }


        /// <summary>
        /// Transposes the rotation and sets the new origin to -(Rᵀ·Origin), so
        /// Transform(Transform(p,false),false) on the pair returns p. This holds only while the
        /// axes are orthonormal. For example, identity axes at (1, 2, 3) give an inverse origin of
        /// (-1, -2, -3).
        /// </summary>
        public Mat4 InverseTransformMatrix()
        {
            Mat4 mat = new Mat4();

            mat.xAxis.X = xAxis.X;
            mat.xAxis.Y = yAxis.X;
            mat.xAxis.Z = zAxis.X;

            mat.yAxis.X = xAxis.Y;
            mat.yAxis.Y = yAxis.Y;
            mat.yAxis.Z = zAxis.Y;

            mat.zAxis.X = xAxis.Z;
            mat.zAxis.Y = yAxis.Z;
            mat.zAxis.Z = zAxis.Z;

            Vector3D org = Origin;
            // Passing true rotates the origin without adding mat.Origin, which at this point is
            // still zero from the constructor.
            Vector3D vt = mat.Transform(org, true);
            mat.Origin = -vt;
            return mat;
        }
        /// <summary>
        /// Transform a vector with the matrix
        /// </summary>
        /// <param name="Vec">Vector to transform</param>
        /// <param name="IsVec">False = Rotate and move, True = just rotate</param>
        /// <returns>Transformed vector</returns>
        public Vector3D Transform(Vector3D Vec, bool IsVec)
        {
            Vector3D v;
            v = new Vector3D();

            // Each component is the dot product of Vec with one axis. The origin is added only for
            // points (IsVec false), so a direction vector is rotated but not moved.
            v.X = this.xAxis.X * Vec.X + this.xAxis.Y * Vec.Y + this.xAxis.Z * Vec.Z;
            v.Y = this.yAxis.X * Vec.X + this.yAxis.Y * Vec.Y + this.yAxis.Z * Vec.Z;
            v.Z = this.zAxis.X * Vec.X + this.zAxis.Y * Vec.Y + this.zAxis.Z * Vec.Z;
            if (false == IsVec)
            {
                v.X += this.Origin.X;
                v.Y += this.Origin.Y;
                v.Z += this.Origin.Z;
            }
            return v;

        }
        /// <summary>
        /// Applies the translation before the rotation, which is the reverse of Transform. For a
        /// frame built by From3Points, a world point becomes its coordinates along the frame's
        /// axes.
        /// </summary>
        public Vector3D Transform3(Vector3D Vec, bool IsVec)
        {
            Vector3D NPT;
            NPT = new Vector3D();
            // newPt is a struct copy, so subtracting the origin never changes the caller's Vec.
            Vector3D newPt = Vec;
            if (false == IsVec)
            {
                newPt.X -= this.Origin.X;
                newPt.Y -= this.Origin.Y;
                newPt.Z -= this.Origin.Z;
            }

            NPT.X = this.xAxis.X * newPt.X + this.xAxis.Y * newPt.Y + this.xAxis.Z * newPt.Z;
            NPT.Y = this.yAxis.X * newPt.X + this.yAxis.Y * newPt.Y + this.yAxis.Z * newPt.Z;
            NPT.Z = this.zAxis.X * newPt.X + this.zAxis.Y * newPt.Y + this.zAxis.Z * newPt.Z;
            return NPT;
        }
        #endregion

    }

    public static class Matrix3DExtensions
    {
        /// <summary>
        /// Only the nine rotation entries are swapped. The offsets and the fourth column come from
        /// the default-constructed matrix, not from m.
        /// </summary>
        public static Matrix3D Transpose(this Matrix3D m)
        {
            return new Matrix3D()
            {
                M11 = m.M11,
                M21 = m.M12,
                M31 = m.M13,
                M12 = m.M21,
                M22 = m.M22,
                M32 = m.M23,
                M13 = m.M31,
                M23 = m.M32,
                M33 = m.M33
            };
        }
    }
}
