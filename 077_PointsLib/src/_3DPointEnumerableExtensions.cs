/*
 * Extension methods that transform, summarise and filter sequences of 3D points. The transforms
 * return ordered parallel LINQ queries, so the per-point work waits until the result is enumerated
 * and output order matches input order, while argument checks run at call time. Generic overloads
 * rebuild each point through its DeepCloneAt so results keep the source type, while the
 * I3DCoordinate overloads return plain coordinates. The remaining methods compute centroids and
 * offsets, work out translations between point sets, or drop points by range or by spread around
 * the mean.
 */
using LocalisationLib;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathsLib;
using PointsLib.Monitoring;
using PointsLib.Monitoring.Technical;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilitiesLib.Logs;

namespace PointsLib
{
    public static class _3DPointEnumerableExtensions
    {
        private const string s_LogSource = "3DPointSetExtensions";
        /// <summary>
        /// Format for the log entry written when points are dropped; {0} receives the number
        /// removed.
        /// </summary>
        private const string s_PointsFilteredMessage = "Out of range points removed - count: {0}";
        /// <summary>
        /// Upper range used by FilterPointsOutOfRange when the caller supplies none.
        /// </summary>
        private const float s_DefaultMaxRange = 4.0075e+07f;

        /// <summary>
        /// Rotates about an arbitrary point by shifting that point to the origin, rotating there,
        /// and shifting back. For example, with a matrix turning X onto Y and origin (1,0,0), the
        /// point (2,0,0) becomes (1,0,0), then (0,1,0), then (1,1,0).
        /// </summary>
        public static IEnumerable<T> RotateAround<T>(this IEnumerable<T> point_set, RealMatrix rotation_matrix, I3DCoordinate rotation_origin) where T : IDeepCloneable3DCoordinate<T>
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }
            if (rotation_matrix == null) { throw new ArgumentNullException(nameof(rotation_matrix)); }
            if (rotation_origin == null) { throw new ArgumentNullException(nameof(rotation_origin)); }

            if (rotation_matrix.Columns != 3 && rotation_matrix.Rows != 3) { throw new InvalidOperationException("matrix must be 3x3"); }

            //define translation vector
            Vector3d translation = new Vector3d(0, 0, 0) - rotation_origin.AsVector3d();

            return point_set.TranslateBy(translation).RotateBy(rotation_matrix).TranslateBy(rotation_origin.AsVector3d());
        }

        /// <summary>
        /// Same shift, rotate and shift-back sequence for plain coordinates. T appears in no
        /// parameter, so it cannot be inferred and callers must name it explicitly.
        /// </summary>
        public static IEnumerable<I3DCoordinate> RotateAround<T>(this IEnumerable<I3DCoordinate> point_set, RealMatrix rotation_matrix, I3DCoordinate rotation_origin)
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }
            if (rotation_matrix == null) { throw new ArgumentNullException(nameof(rotation_matrix)); }
            if (rotation_origin == null) { throw new ArgumentNullException(nameof(rotation_origin)); }

            if (rotation_matrix.Columns != 3 && rotation_matrix.Rows != 3) { throw new InvalidOperationException("matrix must be 3x3"); }

            //define translation vector
            Vector3d translation = new Vector3d(0, 0, 0) - rotation_origin.AsVector3d();

            return point_set.TranslateBy(translation).RotateBy(rotation_matrix).TranslateBy(rotation_origin.AsVector3d());
        }

        /// <summary>
        /// Each point is rotated, then passed with its new position to its own DeepCloneAt, so the
        /// results stay of type T.
        /// </summary>
        public static IEnumerable<T> RotateBy<T>(this IEnumerable<T> point_set, RealMatrix rotation_matrix) where T : IDeepCloneable3DCoordinate<T>
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }
            if (rotation_matrix == null) { throw new ArgumentNullException(nameof(rotation_matrix)); }

            if (rotation_matrix.Columns != 3 && rotation_matrix.Rows != 3) { throw new InvalidOperationException("matrix must be 3x3"); }

            //perform transformation
            return point_set.AsParallel()
                            .AsOrdered()
                            .Select(pt => pt.DeepCloneAt(pt.RotateBy(rotation_matrix)));
        }

        /// <summary>
        /// Returns whatever each coordinate's own RotateBy yields, with no cloning step.
        /// </summary>
        public static IEnumerable<I3DCoordinate> RotateBy(this IEnumerable<I3DCoordinate> point_set, RealMatrix rotation_matrix)
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }
            if (rotation_matrix == null) { throw new ArgumentNullException(nameof(rotation_matrix)); }

            if (rotation_matrix.Columns != 3 && rotation_matrix.Rows != 3) { throw new InvalidOperationException("matrix must be 3x3"); }

            //perform transformation
            return point_set.AsParallel()
                            .AsOrdered()
                            .Select(pt => pt.RotateBy(rotation_matrix));
        }

        public static IEnumerable<I3DCoordinate> RotateBy(this IEnumerable<I3DCoordinate> point_set, Quaternion quaternion)
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }
            if (quaternion == null) { throw new ArgumentNullException(nameof(quaternion)); }
            // A zero quaternion is rejected up front because it cannot represent a rotation.
            if (quaternion == Quaternion.Zero) { throw new ArgumentException("cannot rotate by zero quaternion"); }

            //perform transformation
            return point_set.AsParallel()
                            .AsOrdered()
                            .Select(pt => pt.RotateBy(quaternion));
        }

        public static IEnumerable<IMonitorable> RotateBy(this IEnumerable<IMonitorable> pointSet, Quaternion quaternion)
        {
            //safety
            if (pointSet == null) { throw new ArgumentNullException(nameof(pointSet)); }
            if (quaternion == null) { throw new ArgumentNullException(nameof(quaternion)); }
            if (quaternion == Quaternion.Zero) { throw new ArgumentException("cannot rotate by zero quaternion"); }

            //perform transformation
            return pointSet.AsParallel()
                .AsOrdered()
                .Select(pt => MonitorableFactory.CreateCartesian(pt.RotateBy(quaternion).AsVector3d()));
        }

        /// <summary>
        /// Scales each position through the point's ScaleBy and rebuilds the point with
        /// DeepCloneAt; no check is made on the factor.
        /// </summary>
        public static IEnumerable<T> ScaleBy<T>(this IEnumerable<T> point_set, double scale) where T : IDeepCloneable3DCoordinate<T>
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }

            //perform transformation
            return point_set.AsParallel()
                            .AsOrdered()
                            .Select(pt => pt.DeepCloneAt(pt.ScaleBy(scale)));
        }

        public static IEnumerable<I3DCoordinate> ScaleBy(this IEnumerable<I3DCoordinate> point_set, double scale)
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }

            //perform transformation
            return point_set.AsParallel()
                            .AsOrdered()
                            .Select(pt => pt.ScaleBy(scale));
        }

        /// <summary>
        /// Shifts every point by the same vector via AddVector and clones it at the new position,
        /// keeping type T.
        /// </summary>
        public static IEnumerable<T> TranslateBy<T>(this IEnumerable<T> point_set, Vector3d translation) where T : IDeepCloneable3DCoordinate<T>
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }
            if (translation == null) { throw new ArgumentNullException(nameof(translation)); }

            //perform transformation
            return point_set.AsParallel()
                            .AsOrdered()
                            .Select(pt => pt.DeepCloneAt(pt.AddVector(translation)));
        }

        public static IEnumerable<I3DCoordinate> TranslateBy(this IEnumerable<I3DCoordinate> point_set, Vector3d translation)
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }
            if (translation == null) { throw new ArgumentNullException(nameof(translation)); }

            //perform transformation
            return point_set.AsParallel()
                            .AsOrdered()
                            .Select(pt => pt.AddVector(translation));
        }

        /// <summary>
        /// The matrix is applied as an affine transform to each position vector, and each result is
        /// created as a new Cartesian coordinate.
        /// </summary>
        public static IEnumerable<I3DCoordinate> TransformBy(this IEnumerable<I3DCoordinate> point_set, RealMatrix rotation_matrix)
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }
            if (rotation_matrix == null) { throw new ArgumentNullException(nameof(rotation_matrix)); }

            if (rotation_matrix.Columns != 4 && rotation_matrix.Rows != 4) { throw new InvalidOperationException("matrix must be 4x4"); }

            //perform transformation
            return point_set.AsParallel()
                            .AsOrdered()
                            .Select(pt => CoordinateFactory.Create3DCartesian(pt.AsVector3d().AffineTransformBy(rotation_matrix))) as IEnumerable<I3DCoordinate>;
        }

        /// <summary>
        /// Transforms both ends of each displacement and takes their difference, so the translation
        /// part of the matrix cancels out of the displacement. For example, a pure shift of (5,0,0)
        /// applied to reference (0,0,0) with displacement (1,0,0) gives reference (5,0,0), tip
        /// (6,0,0) and displacement (1,0,0).
        /// </summary>
        public static IEnumerable<IDisplacedPoint> TransformBy(this IEnumerable<IDisplacedPoint> pointSet, RealMatrix rotationMatrix)
        {
            //safety
            if (pointSet == null) { throw new ArgumentNullException(nameof(pointSet)); }
            if (rotationMatrix == null) { throw new ArgumentNullException(nameof(rotationMatrix)); }

            if (rotationMatrix.Columns != 4 && rotationMatrix.Rows != 4) { throw new InvalidOperationException("matrix must be 4x4"); }

            // Any, First and the final query each enumerate pointSet, so the source is read more
            // than once; an empty set is returned unchanged.
            if (pointSet.Any())
            {
                // The scanner location is taken from the first point only, transformed once, and
                // given to every result.
                var transformedScannerLocation = CoordinateFactory.Create3DCartesian(pointSet.First().ScannerLocation.AsVector3d().AffineTransformBy(rotationMatrix));

                return pointSet.AsParallel()
                    .AsOrdered()
                    .Select(pt =>
                    {
                        Vector3d displacedVector = pt.ReferencePoint.AsVector3d().AffineTransformBy(rotationMatrix);
                        Vector3d componentVector = (pt.ReferencePoint.AsVector3d() + pt.Displacement).AffineTransformBy(rotationMatrix) - displacedVector;

                        // The reference point is cloned at its transformed position and paired
                        // with the new displacement and the shared scanner location.
                        return new MonitoringPsuedoPoint(pt.ReferencePoint.DeepCloneAt(CoordinateFactory.Create3DCartesian(displacedVector)), componentVector, transformedScannerLocation);
                    });
            }
            else
            {
                return pointSet;
            }
        }

        public static IEnumerable<T> TransformBy<T>(this IEnumerable<T> point_set, RealMatrix rotation_matrix) where T : IDeepCloneable3DCoordinate<T>
        {
            //safety
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }
            if (rotation_matrix == null) { throw new ArgumentNullException(nameof(rotation_matrix)); }

            if (rotation_matrix.Columns != 4 && rotation_matrix.Rows != 4) { throw new InvalidOperationException("matrix must be 4x4"); }

            //perform transformation
            return point_set.AsParallel()
                            .AsOrdered()
                            .Select(pt => pt.DeepCloneAt(CoordinateFactory.Create3DCartesian(pt.AsVector3d().AffineTransformBy(rotation_matrix))));
        }

        /// <summary>
        /// Returns the mean of all position vectors; for example, (0,0,0) and (2,4,6) give (1,2,3).
        /// Count walks the whole sequence, and an empty set throws before any averaging.
        /// </summary>
        public static I3DCoordinate Centroid(this IEnumerable<I3DCoordinate> point_set)
        {
            if (point_set == null) { throw new ArgumentNullException(nameof(point_set)); }
            if (point_set.Count() == 0) { throw new ArgumentException("point_set cannot be empty"); }

            return CoordinateFactory.Create3DCartesian(point_set.Select(point => point.AsVector3d()).Average());
        }

        /// <summary>
        /// Computes the centroid eagerly, which enumerates the source, then returns a deferred
        /// query that moves every point by its negation so the centroid lands on zero.
        /// </summary>
        public static IEnumerable<I3DCoordinate> TranslateOriginToCentroid(this IEnumerable<I3DCoordinate> point_set) { return point_set.TranslateBy(-point_set.Centroid().AsVector3d()); }

        /// <summary>
        /// Keeps the points that IsPointWithinRange accepts for the given limits, then compares the
        /// counts of both sets and logs only when something was removed. For example, 100 points
        /// with 97 kept log a count of 3.
        /// </summary>
        public static I3DPointSet<IMonitorable> FilterPointsOutOfRange(this I3DPointSet<IMonitorable> pointSet, float minRange = 0f, float maxRange = s_DefaultMaxRange)
        {
            var newPointSet = pointSet.Where(point => point.IsPointWithinRange(minRange, maxRange)).AsI3DPointSet();

            var difference = pointSet.Count() - newPointSet.Count();

            if (difference > 0)
            {
                Logger.Log(string.Format(s_PointsFilteredMessage, difference), s_LogSource, ApplicationLogType.Information);
            }

            return newPointSet;
        }

        /// <summary>
        /// Returns a materialised list holding the XY angle from origin to each point, in input
        /// order.
        /// </summary>
        public static List<MathsLib.Angle> AnglesXYToAllPoints(this IEnumerable<I3DCoordinate> points, I3DCoordinate origin) => points.Select(x => origin.AngleToXY(x)).ToList();

        /// <summary>
        /// Pairs points by position with Zip, so extra points in the longer sequence are ignored,
        /// then averages the per-axis differences from base to target. For example, bases
        /// (0,0,0),(2,0,0) and targets (1,1,0),(3,1,0) give (1,1,0). If no pairs form, Average
        /// throws InvalidOperationException; each sequence is enumerated three times.
        /// </summary>
        public static Vector3d GetTranslationTo(this IEnumerable<I3DCoordinate> basePoints, IEnumerable<I3DCoordinate> targetPoints)
        {
            var xTranslation = basePoints.Zip(targetPoints, (x, y) => y.X - x.X).Average();
            var yTranslation = basePoints.Zip(targetPoints, (x, y) => y.Y - x.Y).Average();
            var zTranslation = basePoints.Zip(targetPoints, (x, y) => y.Z - x.Z).Average();

            return new Vector3d(xTranslation, yTranslation, zTranslation);
        }

        /// <summary>
        /// Returns the negated midpoint of an interval; for example, max 10 and min 4 give midpoint
        /// 7 and offset -7.
        /// </summary>
        private static double CalculateOffsetToCentre(double max, double min)
        {
            double centreOfAxis = (max + min) / 2;
            return (centreOfAxis * -1);
        }

        /// <summary>
        /// Returns the vector that moves the centre of the axis-aligned bounding box to the origin,
        /// which differs from the centroid when points are unevenly spread. For example, X values
        /// 4, 5 and 10 give an X offset of -7, while their mean is about 6.33. An empty sequence
        /// makes Min throw InvalidOperationException.
        /// </summary>
        public static Vector3d GetTranslationToOrigin<T>(this IEnumerable<T> points) where T: I3DCoordinate
        {
            var xPoints = points.Select(p => p.X);
            var yPoints = points.Select(p => p.Y);
            var zPoints = points.Select(p => p.Z);

            double xMin = xPoints.Min();
            double xMax = xPoints.Max();
            double yMin = yPoints.Min();
            double yMax = yPoints.Max();
            double zMin = zPoints.Min();
            double zMax = zPoints.Max();

            double xCentreOffset = CalculateOffsetToCentre(xMax, xMin);
            double yCentreOffset = CalculateOffsetToCentre(yMax, yMin);
            double zCentreOffset = CalculateOffsetToCentre(zMax, zMin);

            Vector3d centreOffset = new Vector3d(xCentreOffset, yCentreOffset, zCentreOffset);

            return centreOffset;
        }

        /// <summary>
        /// Keeps only points inside the box of mean plus or minus threshold times standard
        /// deviation on every axis, bounds included. The means and deviations are taken once from
        /// the full input and are not recomputed after filtering. For example, X mean 5, X
        /// deviation 2 and threshold 1.5 keep X values from 2 to 8, and a point outside on any
        /// single axis is dropped.
        /// </summary>
        public static I3DPointSet<T> FilterByStandardDeviation<T>(this IEnumerable<T> points, double standardDeviationThreshold) where T :I3DCoordinate
        {
            PointSet3D<T> pointSet = new PointSet3D<T>(points);

            double xMean = pointSet.MeanX;
            double yMean = pointSet.MeanY;
            double zMean = pointSet.MeanZ;

            double xStdDevFilter = pointSet.StandardDeviationX * standardDeviationThreshold;
            double yStdDevFilter = pointSet.StandardDeviationY * standardDeviationThreshold;
            double zStdDevFilter = pointSet.StandardDeviationZ * standardDeviationThreshold;

            pointSet = new PointSet3D<T>(pointSet.Where(x => x.X <= xMean + xStdDevFilter && x.X >= xMean - xStdDevFilter &&
                                                               x.Y <= yMean + yStdDevFilter && x.Y >= yMean - yStdDevFilter &&
                                                               x.Z <= zMean + zStdDevFilter && x.Z >= zMean - zStdDevFilter));
            return pointSet;
        }
    }
}
