using System;
using System.Linq;
using System.Windows.Media.Media3D;

namespace GarroDex.Presentation.EightAxis
{
    public static class Vector3DExtensions
    {
        /// <summary>
        /// How far is our point from the target point
        /// </summary>
        /// <param name="v">Our starting point</param>
        /// <param name="point">Our target point</param>
        /// <returns>The distance from our point to the desired point</returns>
        public static double DistanceToPoint(this Vector3D v, Vector3D point)
        {
            // Plain Euclidean distance between the two points; (0,0,0) to (3,4,0) gives 5.
            return Math.Sqrt(Math.Pow(v.X - point.X, 2) + Math.Pow(v.Y - point.Y, 2) + Math.Pow(v.Z - point.Z, 2));
        }
        /// <summary>
        /// Distance from the point to the plane
        /// </summary>
        /// <param name="v">Our point</param>
        /// <param name="planePoint">A point on the plane, we need this to project our point to the plane</param>
        /// <param name="planeNormal">The normal of the point on the plane</param>
        /// <returns>Distance from point to the plane</returns>
        public static double DistanceToPlane(this Vector3D v, Vector3D planePoint, Vector3D planeNormal)
        {
            // Signed distance: positive on the side the normal points to, negative on the other.
            // It is only a true length when planeNormal is a unit vector.
            return Vector3D.DotProduct(planeNormal, (v - planePoint));
        }
        /// <summary>
        /// Returns a point that is projected onto a plane
        /// </summary>
        /// <param name="v">The point</param>
        /// <param name="pointOnPlane">The point on the plane</param>
        /// <param name="planeNormal">The normal of the plane</param>
        /// <returns>Our vector projected onto a plane</returns>
        public static Vector3D ProjectToPlane(this Vector3D v, Vector3D pointOnPlane, Vector3D planeNormal)
        {
            // Removing the signed distance along the normal lands the point on the plane; this
            // needs a unit normal, or the point overshoots or falls short.
            double distance = DistanceToPlane(v, pointOnPlane, planeNormal);
            return v - planeNormal * distance;
        }

        /// <summary>
        /// Projects the point onto the line by reusing the plane distance as the parameter along
        /// lineVector, so lineVector must be unit length. Example: point (3,5,0), line through the
        /// origin along (1,0,0), gives (3,0,0).
        /// </summary>
        public static Vector3D ProjectToLine(this Vector3D v, Vector3D linePoint, Vector3D lineVector)
        {
            double distance = DistanceToPlane(v, linePoint, lineVector);
            return linePoint + lineVector * distance;
        }

        /// <summary>
        /// Builds a rotation whose third row is the normalized input and whose first two rows are
        /// perpendicular unit vectors. A vector shorter than 1e-4 gives the identity.
        /// </summary>
        public static Matrix3D MatrixFromZAxis(this Vector3D vector)
        {
            Matrix3D m = new Matrix3D();            
            m.SetIdentity();
            if (vector.Length < 1e-4)
                return m;
            Vector3D v1 = vector;
            // Crossing with the X axis gives a perpendicular, unless the input lies along X; then
            // Y is used instead so the cross product is not near zero.
            Vector3D v2 = Vector3D.CrossProduct(vector, new Vector3D(1, 0, 0));
            if (Math.Abs(v2.Length) < 1e-4)
                v2 = Vector3D.CrossProduct(vector, new Vector3D(0, 1, 0));
            // Order matters: v2 x vector keeps the rows right-handed, so that row1 x row2 = row3.
            Vector3D v3 = Vector3D.CrossProduct(v2, vector);
            v3.Normalize();
            v2.Normalize();
            v1.Normalize();
            m.M11 = v3.X; m.M12 = v3.Y; m.M13 = v3.Z;
            m.M21 = v2.X; m.M22 = v2.Y; m.M23 = v2.Z;
            m.M31 = v1.X; m.M32 = v1.Y; m.M33 = v1.Z;
            
            return m;
        }
    }

    /// <summary>
    /// A plane held as one point on it plus its normal. The public fields can be set directly and
    /// are then not normalized.
    /// </summary>
    public class Plane
    {
        /// <summary>
        /// A point that lives on the plane
        /// </summary>
        public Vector3D PointOnThePlane;
        /// <summary>
        /// The normal of a plane
        /// </summary>
        public Vector3D Normal;


        public Plane()
        {
            PointOnThePlane = new Vector3D();
            Normal = new Vector3D(0, 0, 1);
        }
        public Plane(Vector3D point, Vector3D normal)
        {
            this.PointOnThePlane = point;
            this.Normal = normal;
            // Normalized here so that the distance and projection helpers return true lengths.
            Normal.Normalize();
        }

        /// <summary>
        /// Vector3D is a struct, so the two fields are copied by value and later changes to the
        /// source do not affect this plane.
        /// </summary>
        public void Copy(Plane plane)
        {
            this.PointOnThePlane = plane.PointOnThePlane;
            this.Normal = plane.Normal;
        }
        /// <summary>
        /// This gives us the intersection point of a line onto a plane
        /// </summary>
        /// <param name="line">The line we want to intersect</param>
        /// <returns>An intersection point of the line on the plane</returns>
        public Vector3D Intersect(Line line)
        {
            //this calculates d from our plane equation (A x + B y + C z + d) = 0;
            double d = Vector3D.DotProduct(-Normal, PointOnThePlane);
            //Plane equation Ax + By + Cz + D where A,B,C is our plane normal
            double a = Normal.X;
            double b = Normal.Y;
            double c = Normal.Z;

            double x1 = line.Point.X;
            double y1 = line.Point.Y;
            double z1 = line.Point.Z;
            // The factor 100 only sets the scale of t; the result does not depend on it. If the
            // line is parallel to the plane the denominator is zero and the result is infinite or
            // NaN.
            Vector3D p = line.Point + 100 * line.Direction; //we arbitrarily make this point far enough
            double x2 = p.X;
            double y2 = p.Y;
            double z2 = p.Z; 
            double t = (-d - a * x1 - b * y1 - c * z1) / (a * (x2 - x1) + b * (y2 - y1) + c * (z2 - z1)); //parameter of the intersection along the line
            Vector3D result = line.Point + t * (p - line.Point);
            return result;
        }
        /// <summary>
        /// Calculates the distance of points to our plane - the best plane will have all points on it, and thus have all residuals equal to zero
        /// </summary>
        /// <param name="pnts">All of our measured points</param>
        /// <returns>An array of residuals for each point</returns>
        public double[] Residuals(Vector3D[] pnts)
        {
            // Signed values, one per point in input order; an empty array gives an empty result.
            return pnts.Select(p => p.DistanceToPlane(this.PointOnThePlane, this.Normal)).ToArray();
        }

    }

    /// <summary>
    /// A line held as a point plus a direction. The parameterless constructor leaves the direction
    /// at zero, and the Intersection method then returns false for it.
    /// </summary>
    public class Line
    {
        /// <summary>
        /// A point that lives on the line
        /// </summary>
        public Vector3D Point;
        /// <summary>
        /// The direction of the line - best given as a unit vector
        /// </summary>
        public Vector3D Direction;
        public Line()
        {
            Point = new Vector3D();
            Direction = new Vector3D();
        }

        public Line(Vector3D point, Vector3D direction)
        {
            this.Point = point;
            this.Direction = direction;
            // Normalize on a zero vector gives NaN components.
            this.Direction.Normalize();
        }
        public void Copy(Line axis)
        {
            this.Point = axis.Point;
            this.Direction = axis.Direction;
        }
        /// <summary>
        /// The direction is the cross product of the normals. Parallel planes give a zero cross
        /// product, which normalizes to NaN.
        /// </summary>
        public static Line FromTwoPlanes(Plane plane1, Plane plane2)
        {
            // Normalizes the callers' Plane objects in place; they are changed as a side effect.
            plane1.Normal.Normalize();
            plane2.Normal.Normalize();
            double d1 = Vector3D.DotProduct(-plane1.Normal, plane1.PointOnThePlane);
            double d2 = Vector3D.DotProduct(-plane2.Normal, plane2.PointOnThePlane);
            Vector3D norm1 = plane1.Normal;
            Vector3D norm2 = plane2.Normal;
            Vector3D direction = Vector3D.CrossProduct(plane1.Normal, plane2.Normal);
            direction.Normalize();
            //now we need a point that's on both planes - let's find a point on x=0
            double x = 0;
            double y, z;
            // When the first normal has no Z component the point is taken on z = 0, dividing by
            // norm1.X; otherwise it solves with x = 0 and divides by norm1.Z.
            if (norm1.Z == 0)
            {
                y = (((d1 * norm2.X) / norm1.X) - d2) / (norm2.Y - (norm2.X * norm1.Y) / norm1.X);
                double y2 = (y * norm1.Y) + d1;
                x = -y2 / norm1.X;
                z = 0;
                return new Line(new Vector3D(x, y, z), direction);
            }
            else
            {
                y = (((d1 * norm2.Z) / norm1.Z) - d2) / (norm2.Y - (norm2.Z * norm1.Y) / norm1.Z);
                double y2 = (y * norm1.Y) + d1;
                z = -y2 / norm1.Z;
                return new Line(new Vector3D(x, y, z), direction);
            }
        }
        /// <summary>
        /// Finds the point of closest approach between two lines
        /// </summary>
        /// <param name="line1">The first line</param>
        /// <param name="line2">The second line</param>
        /// <param name="mode">0=Point on line1, 1=midpoint between the lines, 2=Projection onto line2</param>
        /// <param name="result">The resulting point for the chosen mode</param>
        /// <param name="Error">Half of the shortest distance between the lines</param>
        /// <returns>False if the lines are parallel</returns>
        public static bool Intersection(Line line1,
                              Line line2, int mode,
                              ref Vector3D result, out double Error)
        {
            // The check is for an exact zero only; nearly parallel lines are caught later by the
            // sine test below 0.001.
            Error = 0;
            // Direction vectors of the intersecting lines 
            Vector3D v1 = line1.Direction;
            Vector3D v2 = line2.Direction;
            Vector3D p1 = line1.Point;
            Vector3D p1e = line1.Point + line1.Direction;
            Vector3D p2 = line2.Point;
            Vector3D p2e = line2.Point + line2.Direction;
            // Compute cross product of direction vectors of the two lines.
            // Call this vector n, as it's perpendicular to both lines.
            Vector3D n = Vector3D.CrossProduct(v1, v2);
            //If no n is possible, the lines are parallel.
            if (n.Length == 0)
            {
                return false;
            }
            n.Normalize();
            //This is how far away the points are from each other
            double shortestDistance = Vector3D.DotProduct(p2 - p1, n);
            // Compute the points of closest approach, project then on the plane
            Vector3D P1 = p1;
            Vector3D P1e = p1e;
            // Moves line2 into the plane through p1 normal to n, so that both lines lie in one
            // plane and meet there.
            Vector3D P2 = p2.ProjectToPlane(p1, n); 
            Vector3D P2e = p2e.ProjectToPlane(p1, n);
            Vector3D v1m = P1e - P1;
            Vector3D v2m = P2e - P2;
            if (v1m.Length == 0 || v2m.Length == 0)
                return false;
            v1m.Normalize();
            v2m.Normalize();
            //Angle between the lines
            double angle = Math.Sin(Vector3D.AngleBetween(v1m, v2m) * Math.PI / 180.0);
            if (Math.Abs(angle) < 0.001)
                return false;
            Vector3D PR = P1.ProjectToLine(P2, v2m);//The projection of P1 onto line2
            // Distance from P1 to its foot on line2, divided by the sine of the angle, gives the
            // run along line1 to the crossing. Example: a gap of 1 at 30° gives 2.
            double tangentIntersection = (PR - P1).Length / angle;
            Vector3D PointOnAxis3 = PR.ProjectToLine(P1, v1m) - P1;
            Vector3D PMidpoint;
            // When P1 already lies on line2, the crossing is P1 itself.
            if (0 == PointOnAxis3.Length)
                PMidpoint = P1;
            else
            {
                PointOnAxis3.Normalize();
                PMidpoint = P1 + PointOnAxis3 * tangentIntersection;
            }

            //We only want the point in the middle
            if (1 == mode)
                PMidpoint += n * (shortestDistance / 2);
            // Mode 0 stays on line1; mode 2 moves the whole gap over onto line2.
            if (2 == mode)
                PMidpoint += n * shortestDistance;
            Error = shortestDistance / 2;
            result = PMidpoint;
            return true;
        }
    }
}
