using MathsLib;
using PointsLib.Rendering;
using System;

namespace PointsLib
{
    /// <summary>
    /// Each method here returns a new coordinate and leaves its input unchanged.
    /// </summary>
    public static class CoordinateExtensions
    {
        /// <summary>
        /// Default half-widths for the bounds check: X and Y are limited to ±100000 and Z to
        /// ±10000, in the same units as the coordinates.
        /// </summary>
        private const double s_MaxXYCoordinateValue = 100000.0;
        private const double s_MaxZCoordinateValue = 10000.0;
        /// <summary>
        /// The default upper limit for the range check; each component is compared against it by
        /// absolute value.
        /// </summary>
        private const float s_DefaultMaxRange = 4.0075E+07f;


        /// <summary>
        /// Rotates this coordinate by the rotation matrix and returns a new coordinate 3D cartesian coordinate.
        /// </summary>
        /// <param name="point_1">Point 1, the coordinate to rotate.</param>
        /// <param name="matrix">The 3x3 rotation matrix.</param>
        /// <returns>Rotated 3D cartesian coordinate.</returns>
        public static I3DCoordinate RotateBy(this I3DCoordinate point_1, RealMatrix matrix)
        {
            if (point_1 == null)
                throw new ArgumentNullException(nameof(point_1));

            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));

            // Only a 3x3 matrix can multiply a 3-component vector; use TransformBy for a 4x4
            // matrix.
            if (matrix.Columns != 3 || matrix.Rows != 3)
                throw new ArgumentException(nameof(matrix));

            return CoordinateFactory.Create3DCartesian(matrix * point_1.AsVector3d());
        }

        /// <summary>
        /// Rotates this coordinate by the quaternion andcreturns a new 3D cartesian coordinate.
        /// </summary>
        /// <param name="point_1">Point 1, the coordinate to rotate.</param>
        /// <param name="quaternion">The quaternion to rotate by.</param>
        /// <returns>Rotated 3D cartesian coordinate.</returns>
        public static I3DCoordinate RotateBy(this I3DCoordinate point_1, Quaternion quaternion)
        {
            if (point_1 == null)
                throw new ArgumentNullException(nameof(point_1));

            if (quaternion == null)
                throw new ArgumentNullException(nameof(quaternion));

            // A zero quaternion has no rotation it can express, so it is rejected before Rotate is
            // called.
            if (quaternion == Quaternion.Zero)
                throw new ArgumentException("cannot rotate by zero quaternion");

            return CoordinateFactory.Create3DCartesian(quaternion.Rotate(point_1.AsVector3d()));
        }

        /// <summary>
        /// Scales the coordinate by the given scale - a new, scaled coordinate is returned and this coordinate is unchanged.
        /// </summary>
        /// <param name="point_1">Point 1, the coordinate to scale</param>
        /// <param name="scale">The value to scale the cartesian coordinates by.</param>
        /// <returns>Scaled 3d cartesian coordinate</returns>
        public static I3DCoordinate ScaleBy(this I3DCoordinate point_1, double scale)
        {
            if (point_1 == null)
                throw new ArgumentNullException(nameof(point_1));

            // The same factor is applied to every axis, so scaling by 0 gives the origin and
            // scaling by -1 reflects the point through the origin.
            return CoordinateFactory.Create3DCartesian(point_1.X * scale, point_1.Y * scale, point_1.Z * scale);
        }


        /// <summary>
        /// Applies a 4x4 homogeneous transform, which can hold translation as well as rotation. The
        /// w component of the result is dropped without dividing by it, so this is only right for
        /// affine matrices whose last row is 0 0 0 1.
        /// </summary>
        public static I3DCoordinate TransformBy(this I3DCoordinate point_1, RealMatrix matrix)
        {
            if (point_1 == null)
                throw new ArgumentNullException(nameof(point_1));

            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));

            if (matrix.Columns != 4 || matrix.Rows != 4)
                throw new ArgumentException(nameof(matrix));

            // A w of 1 makes the translation column take effect. For example, a translation of
            // (5,0,0) moves (1,2,3) to (6,2,3).
            double[] result = new double[]
            {
                point_1.X,
                point_1.Y,
                point_1.Z,
                1
            };

            result = matrix * result;

            return CoordinateFactory.Create3DCartesian(result[0], result[1], result[2]);
        }


        /// <summary>
        /// Rotates a point about an arbitrary axis using the quaternion conjugation.
        /// </summary>
        /// <param name="point">The point to rotate.</param>
        /// <param name="axis">The axis to rotate about.</param>
        /// <param name="theta">The angle of rotation.</param>
        /// <returns>Rotated 3D cartesian coordinate.</returns>
        public static I3DCoordinate RotatePointAboutAxis(this I3DCoordinate point, Vector3d axis, Angle theta)
        {
            if (point == null)
                throw new ArgumentNullException(nameof(point));

            if (axis == null)
                throw new ArgumentNullException(nameof(axis));

            //Create the rotation quaternion as with other rotations.
            Quaternion rotation = Quaternion.RotationQuaternion(axis, theta);

            // The point becomes a pure quaternion (0, x, y, z) so it can be conjugated by the
            // rotation.
            Quaternion r_1_quat = new Quaternion(0, point.X, point.Y, point.Z);

            return CoordinateFactory.Create3DCartesian(r_1_quat.ConjugateBy(rotation));
        }


        /// <summary>
        /// Returns true if the point lies outside the given limits on any axis.
        /// </summary>
        /// <param name="point">ScanLine coordinate to check</param>
        /// <param name="xLimit">Stated max x value for PFZ: 100000mm=100.00m This is much larger than expected real max of 2.5 sensor radius: 2500mm</param>
        /// <param name="yLimit">Stated max y value for PFZ: 100000mm=100.00m This is much larger than expected real max of 2.5 sensor radius: 2500mm</param>
        /// <param name="zLimit">Stated max z value for PFZ: 10000mm=10.000m This is much larger than expected real max of 1.5*sensor radius: 1500mm</param>
        /// <returns>True if the point is out of bounds.</returns>
        public static bool IsPointOutOfBounds(this I3DCoordinate point, double xLimit = s_MaxXYCoordinateValue, double yLimit = s_MaxXYCoordinateValue, double zLimit = s_MaxZCoordinateValue)
        {
            if (point == null)
                throw new ArgumentNullException(nameof(point));

            // The limits are inclusive: a value exactly equal to ±limit is still in bounds. Any
            // single axis out of range makes the whole point out of bounds.
            return point.X > xLimit||point.X < -xLimit|| // Point is out of X bounds
                point.Y > yLimit || point.Y < -yLimit || // Point is out of Y bounds
                point.Z > zLimit || point.Z < -zLimit; // Point is out of Z bounds
        }


        /// <summary>
        /// Method that returns true or false to indicate if the point is within a range defined by lower and upper inputs. 
        /// </summary>
        /// <param name="point">The point to check the range of</param>
        /// <param name="minRange">The minimum absolute value of each component</param>
        /// <param name="maxRange">The maximum absolute value of each component</param>
        /// <returns>True if every component is within the range.</returns>
        public static bool IsPointWithinRange(this I3DCoordinate point, float minRange = 0, float maxRange = s_DefaultMaxRange)
        {
            if (point == null)
                throw new ArgumentNullException(nameof(point));


            // Each component is tested by absolute value against both limits, so with minRange > 0
            // a point with any coordinate near 0 counts as out of range. For example, (0, 5, 5)
            // fails for minRange = 1.
            return Math.Abs(point.X) <= maxRange && Math.Abs(point.X) >= minRange && // Point is within X bounds
                  Math.Abs(point.Y) <= maxRange && Math.Abs(point.Y) >= minRange && // Point is within Y bounds
                  Math.Abs(point.Z) <= maxRange && Math.Abs(point.Z) >= minRange; // Point is within Z bounds
        }


        /// <summary>
        /// Takes inputs of two points and calculates the angle between them. 
        /// </summary>
        /// <param name="pointA">Starting point of the angle</param>
        /// <param name="pointB">End point of the angle</param>
        /// <returns>Returns the angle between the starting and end point</returns>
        public static Angle AngleBetween(this I3DCoordinate pointA, I3DCoordinate pointB)
        {
            //Converts first point to vector3d for proper calculation
            Vector3d set = new Vector3d(pointA.X, pointA.Y, pointA.Z);
            //Return angle calculation, point set converted to vector3d
            return set.AngleBetween(new Vector3d(pointB.X, pointB.Y, pointB.Z));
        }


        /// <summary>
        /// Calculation based on viewing the points looking down.
        /// Returns the angle between targetpoints
        /// </summary>
        /// <param name="pointA">Reference start point used for angle</param>
        /// <param name="pointB">Ending point with relation to Reference point</param>
        /// <returns>Angle</returns>
        public static Angle AngleBetweenXY(this I3DCoordinate pointA, I3DCoordinate pointB)
        {
            
            // Signed difference of the two headings in the XY plane, not wrapped to a single turn.
            // For example, headings of 170° for B and -170° for A give 340°, not -20°.
            return Math.Atan2(pointB.Y, pointB.X) - Math.Atan2(pointA.Y, pointA.X);
            
        }

        /// <summary>
        /// Returns the angle from the point to the X axis, around the Z axis. The angle is measured from the positive X axis.
        /// </summary>
        /// <param name="origin">The I3DCoordinate of the origin of the test</param>
        /// <param name="point">The I3DCoordinate of the focus of the test</param>
        /// <returns>An angle</returns>
        public static Angle AngleToXY(this I3DCoordinate origin, I3DCoordinate point) => Math.Atan2(point.Y - origin.Y, point.X - origin.X);


        /// <summary>
        /// Converts an I3DCoordinate into an IColourablePoint
        /// </summary>
        /// <typeparam name="T">I3DCoordinate</typeparam>
        /// <param name="point">point to convert</param>
        /// <param name="colour">colour to attach to new point</param>
        /// <returns>the new object</returns>
        public static IColourable3DPoint AsColourablePoint<T>(this T point, System.Drawing.Color colour) where T : I3DCoordinate => new ColourablePoint<T>(point, colour.R, colour.G, colour.B, colour.A);

        /// <summary>
        /// Squared distance skips the square root, so it is cheaper when you only need to compare
        /// distances. Z is ignored.
        /// </summary>
        public static double SqDistanceToPoint(this I2DCoordinate point_1, I2DCoordinate point_2)
        {
            if (point_1 == null)
                throw new ArgumentNullException(nameof(point_1));

            if (point_2 == null)
                throw new ArgumentNullException(nameof(point_2));

            return ((point_1.X - point_2.X) * (point_1.X - point_2.X)) + ((point_1.Y - point_2.Y) * (point_1.Y - point_2.Y));
        }

        /// <summary>
        /// Null checks are done by SqDistanceToPoint.
        /// </summary>
        public static double DistanceToPoint(this I2DCoordinate point_1, I2DCoordinate point_2) => Math.Sqrt(SqDistanceToPoint(point_1, point_2));

        [ApplicationDevelopmentAttribute("ToVector2d", "This should porbebly be part of I2dCoordiante")]
        public static Vector2d AsVector2d(this I2DCoordinate point) => new Vector2d(point.X, point.Y);
    }
}
