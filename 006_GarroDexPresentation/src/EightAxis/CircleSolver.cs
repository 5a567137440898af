/*
 * Fits a circle to measured 3D points and rates how far the points stray from it. Solve first fits
 * a least-squares plane and then a circle within that plane. If either fit fails, it returns an
 * unsolved result whose errors are NaN. Each point is then moved into the circle's frame and
 * turned back about Z by its own angle, so points measured at different angles should line up.
 * Their spread along Z, along the radius and sideways gives three errors, each reported as twice
 * the standard deviation. IsSolving is true only while Solve runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace GarroDex.Presentation.EightAxis
{
    public class CircleSolver
    {
        public class CircleSolverResult
        {
            /// <summary>
            /// Keyed on Circle alone; the parameterless constructor leaves it null, so that result
            /// reports unsolved.
            /// </summary>
            public bool Solved => Circle != null;
            public Circle Circle { get; }
            public double VerticalError { get; }
            public double RadialError { get; }
            public double TangencialError { get; }

            /// <summary>
            /// Unsolved result: the errors are NaN so a failed fit is not read as a perfect one.
            /// </summary>
            public CircleSolverResult()
            {
                VerticalError = double.NaN;
                RadialError = double.NaN;
                TangencialError = double.NaN;
            }

            public CircleSolverResult(Circle circle, double verticalError, double radialError, double tangencialError)
            {
                Circle = circle;
                VerticalError = verticalError;
                RadialError = radialError;
                TangencialError = tangencialError;
            }
        }

        public bool IsSolving { get; private set; }

        /// <summary>
        /// angles[i] belongs to points[i], and angles needs at least points.Count entries; each is
        /// passed to the WPF quaternion constructor, which takes degrees.
        /// </summary>
        public CircleSolverResult Solve(IList<Vector3D> points, IList<double> angles, Vector3D compensationPoint)
        {
            IsSolving = true;
            try
            {
                var plane = new Plane();
                var planeStats = new ErrorStats();
                var result = Fit.LeastSquarePlane(points.ToArray(), ref plane, planeStats);
                if (!result) { return new CircleSolverResult(); }

                // Make the normal's Y component non-negative for consistency in the circle transformations
                if (plane.Normal.Y < 0)
                {
                    // Flipping the normal keeps the same plane but gives the circle a predictable
                    // orientation for the frame change below.
                    plane.Normal *= -1;
                }

                var circleStats = new ErrorStats();
                var center = new Vector3D();
                result = Fit.LeastSquareCircle2D(points.ToArray(), plane, circleStats, ref center, out var radius);
                if (!result) { return new CircleSolverResult(); }
                var circle = new Circle(center, plane.Normal, radius);

                // 3D compensation
                var n = points.Count;
                var scaledPoints = new Vector3D[n];
                var radii = new double[n];
                var Z = new Vector3D(0, 0, 1);
                // Used to express each offset from the centre in the circle's own frame, with the
                // circle normal as the Z axis.
                var circleNormalRotationMatrix = circle.Normal.MatrixFromZAxis().Transpose();
                for (var i = 0; i < n; i++)
                {
                    var transformed = circleNormalRotationMatrix.Transform(points[i] - circle.Center);
                    var rotationMatrix = new Matrix3D();
                    rotationMatrix.Rotate(new Quaternion(Z, -angles[i]));
                    scaledPoints[i] = rotationMatrix.Transform(transformed);
                    // Rotating about Z does not change length, so this is the point's distance
                    // from the centre in 3D.
                    radii[i] = scaledPoints[i].Length;
                }

                var average = Average(scaledPoints);
                // h is perpendicular to both the mean point and Z, so it is the tangent direction
                // at the mean point; if the mean lies on the Z axis, the cross product is zero and
                // normalizing gives NaN.
                var h = Vector3D.CrossProduct(average, Z);
                h.Normalize();

                var verticalError = new double[n];
                var radialError = new double[n];
                var tangencialError = new double[n];
                var circleAverageRadius = radii.Average();
                var averageCenteredCircleZ = scaledPoints.Select(p => p.Z).Average();
                for (var i = 0; i < n; i++)
                {
                    // Signed distance from the mean radius rather than from the fitted radius.
                    radialError[i] = scaledPoints[i].Length - circleAverageRadius;
                    verticalError[i] = scaledPoints[i].Z - averageCenteredCircleZ;
                    // Sideways offset from the mean point, measured along the tangent h.
                    tangencialError[i] = Vector3D.DotProduct(scaledPoints[i] - average, h);
                }

                // For example, errors of -1 and 1 have mean 0 and deviation 1, so the reported
                // error is 2.
                var finalVerticalError = StandardDeviation(verticalError) * 2.0;
                var finalRadialError = StandardDeviation(radialError) * 2.0;
                var finalTangencialError = StandardDeviation(tangencialError) * 2.0;
                return new CircleSolverResult(circle, finalVerticalError, finalRadialError, finalTangencialError);
            }
            finally
            {
                IsSolving = false;
            }
        }

        /// <summary>
        /// Component-wise mean; an empty list gives 0/0, so every component is NaN.
        /// </summary>
        private Vector3D Average(IList<Vector3D> points)
        {
            var result = new Vector3D();
            foreach (var p in points)
            {
                result += p;
            }

            result /= points.Count;
            return result;
        }

        /// <summary>
        /// Population standard deviation, divided by the count rather than count-1; an empty array
        /// makes Average throw InvalidOperationException.
        /// </summary>
        private static double StandardDeviation(double[] values)
        {
            var avg = values.Average();
            return Math.Sqrt(values.Average(v => Math.Pow(v - avg, 2)));
        }
    }
}
