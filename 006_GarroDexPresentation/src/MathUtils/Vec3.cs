/*
 * Stores a three-component double vector that Mat4 uses for axes, origins and directions. The
 * arithmetic operators, CrossProduct, RotateVec and the projection helpers return new vectors,
 * while Zero, Unitize and the indexer setter change this one in place. The plane and line helpers
 * use the normal or direction as given and never normalize it.
 */
using System;

namespace GarroDex.Presentation.MathUtils
{
    public class Vec3
    {
        private double[] p = new double[3];
        
        public Vec3()
        {
            p[0] = p[1] = p[2] = 0.0;
        }

        public Vec3(double a, double b, double c)
        {
            p[0] = a;
            p[1] = b;
            p[2] = c;
        }

        public Vec3(Vec3 a)
        {
            p[0] = a.p[0];
            p[1] = a.p[1];
            p[2] = a.p[2];
        }

        /// <summary>
        /// The setter throws ArgumentOutOfRangeException for an index outside 0 to 2; the getter
        /// leaves bounds checking to the array.
        /// </summary>
        public double this[int i]
        {
            get { return p[i]; }
            set
            {
                if (i < 0 || i >= 3)
                    throw new ArgumentOutOfRangeException("value");
                p[i] = value;
            }
        }

        public void Zero()
        {
            for (int i = 0; i < 3; i++)
                p[i] = 0.0;
        }

        public bool IsZero()
        {
            for (int i = 0; i < 3; i++)
                if (0.0 != p[i])
                    return false;
            return true;
        }

        public double Intensity()
        {
            return (Math.Sqrt(
                    (p[0] * p[0]) +
                    (p[1] * p[1]) +
                    (p[2] * p[2])));
        }

        /// <summary>
        /// Returns false and leaves the vector unchanged when its length is below 1e-6; Mat4
        /// ignores this result.
        /// </summary>
        public bool Unitize()
        {
            double length = Intensity();

            if (Math.Abs(length) < 1e-06)
                return false;

            for (int i = 0; i < 3; i++)
                p[i] /= length;

            return true;
        }

        public static Vec3 operator +(Vec3 v1, Vec3 v2)
        {
            return (new Vec3(
                        v1.p[0] + v2.p[0],
                        v1.p[1] + v2.p[1],
                        v1.p[2] + v2.p[2]));
        }

        public static Vec3 operator -(Vec3 v1, Vec3 v2)
        {
            return (new Vec3(
                        v1.p[0] - v2.p[0],
                        v1.p[1] - v2.p[1],
                        v1.p[2] - v2.p[2]));
        }

        public static Vec3 operator *(Vec3 a, double b)
        {
            return (new Vec3(
                        a.p[0] * b,
                        a.p[1] * b,
                        a.p[2] * b));
        }

        public static Vec3 operator /(Vec3 a, double b)
        {
            return (new Vec3(
                        a.p[0] / b,
                        a.p[1] / b,
                        a.p[2] / b));
        }

        /// <summary>
        /// Returns an angle in radians between 0 and π. A vector shorter than 1e-6 stays
        /// unnormalized, so a zero vector gives a dot of 0 and an angle of π/2.
        /// </summary>
        public double Angle(Vec3 vec)
        {
            Vec3 temp1 = new Vec3(
                                p[0],
                                p[1],
                                p[2]);

            Vec3 temp2 = new Vec3(
                                vec);

            temp1.Unitize();
            temp2.Unitize();

            return Math.Acos(temp1.Dot(temp2));
        }

        /// <summary>
        /// Right-handed: (1,0,0) × (0,1,0) = (0,0,1).
        /// </summary>
        public Vec3 CrossProduct(Vec3 vec)
        {
            Vec3 res = new Vec3();
            res.p[0] = (p[1] * vec.p[2]) - (p[2] * vec.p[1]);
            res.p[1] = (p[2] * vec.p[0]) - (p[0] * vec.p[2]);
            res.p[2] = (p[0] * vec.p[1]) - (p[1] * vec.p[0]);
            return res;
        }

        public double Dot(Vec3 b)
        {
            double nDot = 0;

            for (int i = 0; i < 3; i++)
            {
                nDot += (p[i] * b.p[i]);
            }
            return nDot;
        }

        /// <summary>
        /// Treats aboutVec as the axis and rotates the unit copy of this within the plane of this
        /// and aboutVec x this. It returns a unit vector, so the length is lost. When this is
        /// parallel to aboutVec, it is left unturned.
        /// </summary>
        public Vec3 RotateVec(Vec3 aboutVec, double ang)
        {
            Vec3 vec1 = new Vec3(this);
            vec1.Unitize();

            Vec3 vec2 = aboutVec.CrossProduct(vec1);

            if (vec2.IsZero())
                return vec1;

            vec2.Unitize();

            // ang is in radians; at π/2 the result is vec2.
            Vec3 res = (vec1 * Math.Cos(ang)) + (vec2 * Math.Sin(ang));

            res.Unitize();

            return res;
        }

        /// <summary>
        /// Returns a signed distance that is positive on the side planeVec points to, and is a true
        /// length only for a unit planeVec. Example: point (0,0,5), plane point (0,0,0) and normal
        /// (0,0,1) give 5.
        /// </summary>
        public double Dist2Plane(Vec3 planePnt, Vec3 planeVec)
        {
            Vec3 temp = new Vec3(this);

            return planeVec.Dot(temp - planePnt);
        }

        public double Dist2Point(Vec3 b)
        {
            Vec3 temp = new Vec3(this);
            return (temp - b).Intensity();
        }

        public double Dist2Line(Vec3 linePnt, Vec3 lineVec)
        {
            Vec3 temp = Proj2Line(linePnt, lineVec);
            return Dist2Point(temp);
        }

        /// <summary>
        /// Subtracts the signed distance along planeVec, so the example above projects to (0,0,0).
        /// </summary>
        public Vec3 Proj2Plane(Vec3 planePnt, Vec3 planeVec)
        {
            Vec3 res = new Vec3();
            double dist = Dist2Plane(planePnt, planeVec);
            for (int j = 0; j < 3; j++)
            {
                res.p[j] = p[j] - dist * planeVec.p[j];
            }
            return res;
        }

        /// <summary>
        /// Adds the length of the projection of this − linePnt onto lineVec, so a unit lineVec
        /// gives the foot of the perpendicular. Example: (3,4,0) onto the X axis through the origin
        /// gives (3,0,0).
        /// </summary>
        public Vec3 Proj2Line(Vec3 linePnt, Vec3 lineVec)
        {
            Vec3 res = new Vec3();
            Vec3 temp = new Vec3(this);
            double fScale = lineVec.Dot(temp - linePnt);
            for (int j = 0; j < 3; j++)
            {
                res.p[j] = linePnt.p[j] + fScale * lineVec.p[j];
            }
            return res;
        }

        /// <summary>
        /// Mirrors the Vec3 * double operator, so the scalar can be written first.
        /// </summary>
        public static Vec3 operator *(double b, Vec3 a)
        {
            return (new Vec3(
                        a.p[0] * b,
                        a.p[1] * b,
                        a.p[2] * b));
        }
    }
}
