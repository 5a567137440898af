/*
 * Holds a 4x4 affine transform whose upper 3x3 columns are a frame's axes and whose column 3 is
 * its origin, with Vec3 supplying the vector math. Frames are built from Euler angles, from one
 * direction or from three points, and can then be moved, rotated, composed and inverted.
 * ComposeMatrix, Inverse and the * operator return new matrices, while the other members change
 * this one in place. FromZAxis and From3Points reset to identity first, but FromEulerAngles writes
 * only rows 0 to 2. Transform, Inverse and IsUnitMatrix never read row 3, so the bottom row does
 * not affect their results.
 */
using System;

namespace GarroDex.Presentation.MathUtils
{
    public class Mat4
    {
        /// <summary>
        /// Indexed as p[row, column]; a new matrix starts as identity.
        /// </summary>
        private double[,] p = new double[4, 4];

        public Mat4()
        {
            Unitize();
        }

        /// <summary>
        /// Multiplies vec by the 3x3 block and, when bIsVec is false, also adds column 3, so
        /// directions ignore the origin and points do not. For example, with identity axes and
        /// origin (1,2,3), the point (1,0,0) becomes (2,2,3), but the direction (1,0,0) stays
        /// (1,0,0).
        /// </summary>
        public Vec3 Transform(Vec3 vec, bool bIsVec)
        {
            Vec3 res = new Vec3();
            for (int j = 0; j < 3; j++)
            {
                res[j] = 0;
                for (int i = 0; i < 3; i++)
                {
                    res[j] += p[j, i] * vec[i];
                }
                if (!bIsVec)
                {
                    res[j] += p[j, 3];
                }
            }
            return res;
        }

        public void Unitize()
        {
            for (int j = 0; j < 4; j++)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (j == i)
                        p[j, i] = 1;
                    else
                        p[j, i] = 0;
                }
            }
        }

        /// <summary>
        /// Builds a rigid-body inverse by transposing the 3x3 block and setting the origin to -Rᵀt.
        /// This equals the true inverse only when the axes are orthonormal. For example, identity
        /// axes with origin (1,2,3) give origin (-1,-2,-3).
        /// </summary>
        public Mat4 Inverse()
        {
            Mat4 res = new Mat4();
            Vec3 vec = new Vec3();

            for (int j = 0; j < 3; j++)
                for (int i = 0; i < 3; i++)
                    res.p[j, i] = p[i, j];

            for (int j = 0; j < 3; j++)
                vec[j] = p[j, 3];

            // res already holds Rᵀ, so transforming the old origin as a direction gives Rᵀt.
            Vec3 result = res.Transform(vec, true);

            for (int j = 0; j < 3; j++)
                res.p[j, 3] = -result[j];

            for (int i = 0; i < 4; i++)
                res.p[3, i] = 0;

            res.p[3, 3] = 1;
            return res;
        }

        /// <summary>
        /// Compares only the three diagonal entries and the origin, by exact equality, so a rounded
        /// value such as 0.9999999 counts as not unit.
        /// </summary>
        public bool IsUnitMatrix()
        {
            if (p[0, 0] != 1)
                return false;

            if (p[1, 1] != 1)
                return false;

            if (p[2, 2] != 1)
                return false;

            if (p[0, 3] != 0)
                return false;

            if (p[1, 3] != 0)
                return false;

            if (p[2, 3] != 0)
                return false;

            return true;
        }

        public void SetMatrix(Mat4 mat)
        {
            for (int j = 0; j < 4; j++)
            {
                for (int i = 0; i < 4; i++)
                {
                    p[j, i] = mat.p[j, i];
                }
            }
        }

        /// <summary>
        /// Returns this × mat without changing either matrix; when the result is applied to a
        /// point, mat acts first and this second.
        /// </summary>
        public Mat4 ComposeMatrix(Mat4 mat)
        {
            Mat4 res = new Mat4();
            for (int j = 0; j < 4; j++)
            {
                for (int i = 0; i < 4; i++)
                {
                    res.p[j, i] = 0;

                    for (int k = 0; k < 4; k++)
                    {
                        res.p[j, i] += p[j, k] * mat.p[k, i];
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Sets the rotation to Rz(a)·Rx(b)·Rz(c), a Z-X-Z sequence, with the angles given in
        /// degrees, and sets the origin to (x, y, z).
        /// </summary>
        public void FromEulerAngles(double x, double y, double z,
                                    double a, double b, double c)
        {
            // The factor converts degrees to radians for Math.Cos and Math.Sin.
            double cosa = Math.Cos(a * 0.017453292519943295);
            double cosb = Math.Cos(b * 0.017453292519943295);
            double cosc = Math.Cos(c * 0.017453292519943295);

            double sina = Math.Sin(a * 0.017453292519943295);
            double sinb = Math.Sin(b * 0.017453292519943295);
            double sinc = Math.Sin(c * 0.017453292519943295);

            p[0, 0] = cosc * cosa - sinc * cosb * sina;
            p[1, 0] = cosc * sina + sinc * cosb * cosa;
            p[2, 0] = sinc * sinb;

            p[0, 1] = (-sinc) * cosa - (cosc) * cosb * sina;
            p[1, 1] = (-sinc) * sina + (cosc) * cosb * cosa;
            p[2, 1] = (cosc) * sinb;

            p[0, 2] = sinb * sina;
            p[1, 2] = -sinb * cosa;
            p[2, 2] = cosb;

            p[0, 3] = x;
            p[1, 3] = y;
            p[2, 3] = z;
        }

        /// <summary>
        /// Reverses FromEulerAngles, so angles 30, 40, 50 read back as 30, 40, 50. Because b comes
        /// from Acos, it lies in 0 to 180: an input b of -40 reads back as 40, with a and c each
        /// moved by 180 degrees.
        /// </summary>
        public void ToEulerAngles(out double x, out double y, out double z,
                                  out double a, out double b, out double c)
        {
            Vec3 euler = GetEulers();

            a = 57.29577951308232 * euler[0];
            b = 57.29577951308232 * euler[1];
            c = 57.29577951308232 * euler[2];

            x = p[0, 3];
            y = p[1, 3];
            z = p[2, 3];
        }

        /// <summary>
        /// Builds a rotation whose column 2 is the given direction; a zero vector leaves the
        /// identity. The perpendicular comes from the direction × (1,0,0), or × (0,1,0) when that
        /// is nearly zero. Example: (0,0,1) yields the identity.
        /// </summary>
        public void FromZAxis(Vec3 zAxis)
        {
            Unitize();

            if (zAxis.Intensity() == 0)
                return;

            Vec3 xAxis, yAxis;

            // yAxis aliases the caller's object, so the Unitize call below normalizes the caller's
            // vector in place; this input direction is what lands in column 2.
            yAxis = zAxis;

            xAxis = zAxis.CrossProduct(new Vec3(1.0, 0.0, 0.0));

            if (Math.Abs(xAxis.Intensity()) < 0.0001)
                xAxis = zAxis.CrossProduct(new Vec3(0.0, 1.0, 0.0));

            zAxis = xAxis.CrossProduct(zAxis);

            zAxis.Unitize();
            xAxis.Unitize();
            yAxis.Unitize();

            SetAxis(0, zAxis);
            SetAxis(1, xAxis);
            SetAxis(2, yAxis);
        }

        public Vec3 GetAxis(int nAxis)
        {
            Vec3 axis = new Vec3();

            for (int j = 0; j < 3; j++)
            {
                axis[j] = p[j, nAxis];
            }

            return axis;
        }

        public void SetAxis(int nAxis, Vec3 val)
        {
            for (int j = 0; j < 3; j++)
            {
                p[j, nAxis] = val[j];
            }
        }

        public Vec3 GetOrigin()
        {
            Vec3 origin = new Vec3();

            for (int j = 0; j < 3; j++)
            {
                origin[j] = p[j, 3];
            }

            return origin;
        }

        public void SetOrigin(Vec3 val)
        {
            for (int j = 0; j < 3; j++)
            {
                p[j, 3] = val[j];
            }
        }

        /// <summary>
        /// When bInWorld is false, transVec is first rotated by the axes. For example, with column
        /// 0 equal to (0,1,0), a local (1,0,0) shifts the origin by (0,1,0).
        /// </summary>
        public void Translate(Vec3 transVec, bool bInWorld)
        {
            Vec3 trans;

            if (bInWorld)
                trans = transVec;
            else
                trans = Transform(transVec, true);

            SetOrigin(trans + GetOrigin());
        }

        /// <summary>
        /// Turns each axis with Vec3.RotateVec by angle radians. When bRotateOrigin is set, the
        /// origin is turned about the world origin and rescaled to its old length, because
        /// RotateVec returns a unit vector.
        /// </summary>
        public void RotateAbout(Vec3 aboutVec, double angle, bool bRotateOrigin)
        {
            for (int j = 0; j < 3; j++)
            {
                Vec3 axis = GetAxis(j).RotateVec(aboutVec, angle);
                axis.Unitize();
                SetAxis(j, axis);
            }

            if (bRotateOrigin)
            {
                Vec3 origin = GetOrigin();
                double len = Math.Sqrt(origin[0] * origin[0] + origin[1] * origin[1] + origin[2] * origin[2]);
                Vec3 rotated = origin.RotateVec(aboutVec, angle);
                rotated.Unitize();
                for (int j = 0; j < 3; j++)
                    rotated[j] *= len;
                SetOrigin(rotated);
            }
        }

        /// <summary>
        /// X points toward ptOnX, Z = X × (ptOnXy − origin) and Y = Z × X, so ptOnXy only fixes the
        /// plane. Example: points (0,0,0), (2,0,0), (1,3,0) give Z = (0,0,6) and Y = (0,12,0),
        /// which become identity axes after normalizing. Collinear points leave Z and Y zero.
        /// </summary>
        public void From3Points(Vec3 origin, Vec3 ptOnX, Vec3 ptOnXy)
        {
            Unitize();

            SetOrigin(origin);

            Vec3 X = ptOnX - origin;
            Vec3 Y = ptOnXy - origin;
            Vec3 Z = X.CrossProduct(Y);
            Y = Z.CrossProduct(X);

            X.Unitize();
            Y.Unitize();
            Z.Unitize();

            SetAxis(0, X);
            SetAxis(1, Y);
            SetAxis(2, Z);
        }

        /// <summary>
        /// Stores fromFrame × inverse(toFrame): a point is expressed in the to-frame and then
        /// mapped out through the from-frame. As a result, toOrigin maps to fromOrigin and the
        /// to-axes map onto the from-axes.
        /// </summary>
        public void CreateTransform(Vec3 fromOrigin, Vec3 fromPntOnX, Vec3 fromPntOnXy,
                                    Vec3 toOrigin, Vec3 toPntOnX, Vec3 toPntOnXy)
        {
            Mat4 fromFrame = new Mat4();
            Mat4 toFrame = new Mat4();

            fromFrame.From3Points(fromOrigin, fromPntOnX, fromPntOnXy);
            toFrame.From3Points(toOrigin, toPntOnX, toPntOnXy);

            fromFrame = fromFrame.ComposeMatrix(toFrame.Inverse());

            SetMatrix(fromFrame);
        }

        /// <summary>
        /// Recovers FromEulerAngles' angles in radians. When |p[2,2]| ≥ 1, b is 0 or π and a cannot
        /// be separated from c, so a is set to 0 and c takes the whole turn. Otherwise b =
        /// Acos(p[2,2]), and a and c come from Atan2 of entries that share the positive factor sin
        /// b.
        /// </summary>
        public Vec3 GetEulers()
        {
            Vec3 pt = new Vec3();

            if (Math.Abs(p[2, 2]) >= 1.0)
            {
                pt[0] = 0.0;
                pt[1] = p[2, 2] < 0.0 ? Math.PI : 0.0;
                pt[2] = Math.Atan2(-p[0, 1], p[0, 0]);
            }
            else
            {
                pt[0] = Math.Atan2(p[0, 2], -p[1, 2]);
                pt[1] = Math.Acos(p[2, 2]);
                pt[2] = Math.Atan2(p[2, 0], p[2, 1]);
            }

            return pt;
        }

        /// <summary>
        /// Right-multiplies the 3x3 block by a rotation of ang radians about local axis 0, 1 or 2,
        /// keeping the origin; any other axis value leaves the matrix unchanged. For example,
        /// identity with axis 2 and π/2 gets column 0 = (0,1,0).
        /// </summary>
        public void RotateMat(int axis, double ang)
        {
            Mat4 res = new Mat4();
            double angCos = Math.Cos(ang);
            double angSin = Math.Sin(ang);
            Mat4 matAxis = new Mat4();
            matAxis.Unitize();

            Mat4 tempMat = new Mat4();

            tempMat.SetMatrix(this);

            //Compose rotation matrix
            if (axis == 0)
            {
                matAxis.p[1, 1] = angCos;
                matAxis.p[1, 2] = -angSin;
                matAxis.p[2, 1] = angSin;
                matAxis.p[2, 2] = angCos;
            }

            if (axis == 1)
            {
                matAxis.p[0, 0] = angCos;
                matAxis.p[0, 2] = angSin;
                matAxis.p[2, 0] = -angSin;
                matAxis.p[2, 2] = angCos;
            }

            if (axis == 2)
            {
                matAxis.p[0, 0] = angCos;
                matAxis.p[0, 1] = -angSin;
                matAxis.p[1, 0] = angSin;
                matAxis.p[1, 1] = angCos;
            }

            for (int j = 0; j < 3; j++)
            {
                for (int i = 0; i < 3; i++)
                {
                    tempMat.p[j, i] = 0;

                    for (int k = 0; k < 3; k++)
                    {
                        // Reads p rather than tempMat, so every sum uses the unrotated block.
                        tempMat.p[j, i] += p[j, k] * matAxis.p[k, i];
                    }
                }
            }

            for (int j = 0; j < 4; j++)
            {
                for (int i = 0; i < 4; i++)
                {
                    res.p[j, i] = tempMat.p[j, i];
                }
            }
            SetMatrix(res);
        }

        public static Mat4 operator *(Mat4 mat1, Mat4 mat2)
        {
            Mat4 res = new Mat4();
            for (int j = 0; j < 4; j++)
            {
                for (int i = 0; i < 4; i++)
                {
                    res.p[j, i] = 0;

                    for (int k = 0; k < 4; k++)
                    {
                        res.p[j, i] += mat1.p[j, k] * mat2.p[k, i];
                    }
                }
            }
            return res;
        }
    }
}
