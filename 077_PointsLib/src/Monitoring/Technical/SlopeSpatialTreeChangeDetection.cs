using System;
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using PointsLib.Monitoring;
using PointsLib.Async;
using PointsLib.DataStructures;
using System.Linq.Expressions;

namespace PointsLib.Monitoring.Technical
{
    /// <summary>
    /// A change detector based around a spatial tree
    /// </summary>
    [SlopeChangeDetectionMethodoloyAttribute("Spatial Tree")]
    internal class SlopeSpatialTreeChangeDetection : ISlopeChangeDetector, IProgressTrackable
    {
        /// <summary>
        /// Both radius functions grow with the square root of range; at r = 409.6 (square root
        /// 20.24) the normal radius is about 1.5 and the neighbour radius about 2.0.
        /// </summary>
        private static readonly Expression<Func<double, double>> DEFAULT_NORMAL_RANGE_SELECTOR_FUNC = r => 1.5 * Math.Pow(r, 0.5) / 20.2385760;
        /// <summary>
        /// The neighbour radius never drops below 0.5, so close points still get a usable search
        /// area.
        /// </summary>
        private static readonly Expression<Func<double, double>> DEFAULT_NEIGHBOUR_RANGE_SELECTOR_FUNC = r => Math.Max(2.0 * Math.Pow(r, 0.5) / 20.2385760, 0.5);
        private const double DEFAULT_PARTITION_SCALE = 0.05;
        private const int DEFAULT_NORMAL_POINT_COUNT = 30;

        /// <summary>
        /// The absolute minimum number of points in order to calculate a normal
        /// </summary>
        private const int MIN_NORMAL_POINT_COUNT = 8;

        private INotifyProgressTick _progress_tracker;

        /// <summary>
        /// The progress tracker that monitors progress on an <see cref="SlopeSpatialTreeChangeDetection"/> object
        /// </summary>
        public INotifyProgressTick ProgressTracker
        {
            get { return _progress_tracker; }
        }

        private Func<double, double> _normal_search_radius_for_distance;
        private Expression<Func<double, double>> _normal_search_radius_for_distance_expression;
        private Func<double, double> _neighbour_search_radius_for_distance;
        private Expression<Func<double, double>> _neighbour_search_radius_for_distance_expression;
        private double _partition_scale;
        private int _normal_point_count;

        /// <summary>
        /// Creates a new <see cref="SlopeSpatialTreeChangeDetection"/> object using default selector functions and a default normal partition scale
        /// </summary>
        public SlopeSpatialTreeChangeDetection()
            : this(DEFAULT_NORMAL_RANGE_SELECTOR_FUNC, DEFAULT_NEIGHBOUR_RANGE_SELECTOR_FUNC, DEFAULT_PARTITION_SCALE)
        {
        }

        /// <summary>
        /// Creates a new <see cref="SlopeSpatialTreeChangeDetection"/> object with a default normal count
        /// </summary>
        /// <param name="normal_search_radius_for_distance">A function that accepts a radius parameter and gives the normal search radius</param>
        /// <param name="neighhbour_search_radius_for_distance">A function that accepts a radius parameter and gives the neighbour search radius</param>
        /// <param name="partition_scale">The scale to use for spatial tree partitioning</param>
        public SlopeSpatialTreeChangeDetection(Expression<Func<double, double>> normal_search_radius_for_distance, Expression<Func<double, double>> neighhbour_search_radius_for_distance, double partition_scale)
            : this(normal_search_radius_for_distance, neighhbour_search_radius_for_distance, partition_scale, DEFAULT_NORMAL_POINT_COUNT)
        {
        }

        /// <summary>
        /// Creates a <see cref="SlopeSpatialTreeChangeDetection"/> object with selector functions and a normal partition scale
        /// </summary>
        /// <param name="normal_search_radius_for_distance">A function that accepts a radius parameter and gives the normal search radius</param>
        /// <param name="neighhbour_search_radius_for_distance">A function that accepts a radius parameter and gives the neighbour search radius</param>
        /// <param name="partition_scale">The scale to use for spatial tree partitioning</param>
        /// <param name="normal_point_count">The number of points to look for when calculating a normal</param>
        public SlopeSpatialTreeChangeDetection(Expression<Func<double, double>> normal_search_radius_for_distance, Expression<Func<double, double>> neighhbour_search_radius_for_distance, double partition_scale, int normal_point_count)
        {
            // A count below the minimum could never produce a normal, because fitting needs more
            // than MIN_NORMAL_POINT_COUNT neighbours.
            if (normal_point_count < MIN_NORMAL_POINT_COUNT) { throw new ArgumentException("normal_point_count"); }

            // The expression is compiled once here so the parallel loops call a delegate rather
            // than recompiling per point.
            _normal_search_radius_for_distance = normal_search_radius_for_distance.Compile();
            _normal_search_radius_for_distance_expression = normal_search_radius_for_distance;

            _neighbour_search_radius_for_distance = neighhbour_search_radius_for_distance.Compile();
            _neighbour_search_radius_for_distance_expression = neighhbour_search_radius_for_distance;

            _partition_scale = partition_scale;
            _normal_point_count = normal_point_count;
            _progress_tracker = ProgressTrackerFactory.CreateTracker();
        }

        /// <summary>
        /// Creates displaced points from the given displaced points and returns them keyed by their reference points, reporting each point through <paramref name="action"/>
        /// </summary>
        /// <param name="displacedPoints">The displaced points to use</param>
        /// <param name="monitorablePoints">The monitoring points</param>
        /// <param name="action">Receives the running count of processed points</param>
        /// <returns></returns>
        public IDictionary<IMonitorable, IDisplacedPoint> CreateNoChangePointSet(IEnumerable<IDisplacedPoint> displacedPoints, I3DPointSet<IMonitorable> monitorablePoints, Action<String> action)
        {
            // The counter is captured by the lambda and only counts correctly because this query
            // runs sequentially.
            var counter = 0;
            return displacedPoints
                .Select<IDisplacedPoint, IDisplacedPoint>(rc =>
                {
                    // The input point itself becomes the reference, so each key is the displaced
                    // point as given, with its displacement repeated.
                    var returnValue = MonitoringPointFactory.CreateDisplacedPoint(rc, rc.Displacement);
                    action(counter++.ToString());
                    return returnValue;
                })
              .Where(dp => dp != null)
              .ToDictionary(dp => dp.ReferencePoint, dp => dp);
        }

        /// <summary>
        /// Computes the change between reference and changed <see cref="I3DPointSet{T}"/>s and returns the resultant as an <see cref="IDictionary{IMonitorable,IDisplacedPoint}"/>
        /// </summary>
        /// <param name="reference_slope">The original <see cref="I3DPointSet{IMonitorable}"/></param>
        /// <param name="changed_slope">The changed <see cref="I3DPointSet{IMonitorable}"/></param>
        /// <returns></returns>
        public IDictionary<IMonitorable, IDisplacedPoint> FindChangeInSlope(I3DPointSet<IMonitorable> reference_slope, I3DPointSet<IMonitorable> changed_slope)
        {
            var start = DateTime.Now;
            // The tree is built over the changed scan only; both passes below search in it.
            var tree = changed_slope.SpatiallyPartionAtScale(_partition_scale);
            long current_ticks = 0;
            long not_enough_points_count = 0;
            long max_ticks = changed_slope.Count;
            var point_normals = changed_slope.AsParallel()
                .Select(mon =>
                {
                    // Calculate normals for the slope partitions
                    var search_radius = _normal_search_radius_for_distance(mon.R);
                    // At most _normal_point_count neighbours are taken, and only those within the
                    // range dependent radius.
                    var points = tree.FindKNearestNeighboursToPointWithinD(mon, _normal_point_count, search_radius).AsI3DPointSet();

                    Vector3d normal = null;
                    // Strictly greater than is used, so exactly MIN_NORMAL_POINT_COUNT neighbours
                    // is still not enough.
                    if (points.Count > MIN_NORMAL_POINT_COUNT)
                    {
                        normal = PointsLib.Maths.PlaneFitting.FitNormalToPoints(points);
                    }
                    else
                    {
                        System.Threading.Interlocked.Increment(ref not_enough_points_count);
                    }

                    // Counters are shared across parallel workers, so they are only changed
                    // through Interlocked.
                    System.Threading.Interlocked.Increment(ref current_ticks);

                    // Progress is reported every 25000 points; the count is read without a lock,
                    // so some ticks can be skipped or repeated.
                    if (current_ticks % 25000 == 0)
                    {
                        var te = new CumulativeTickEventArgs(PointsLib.Localisation.monitoring.SLOPE_CHANGE_SPATIAL_CALC_NORMALS, current_ticks, max_ticks);
                        ProgressTracker.OnTick(te);
                    }

                    return new { Point = mon, Normal = normal };
                })
                .Where(kvp => kvp.Normal != null)
                .ToDictionary(kvp => kvp.Point, kvp => kvp.Normal);

            var end_normals = DateTime.Now;
            var diff_normals = (end_normals - start);
            Console.WriteLine("Normal generation took " + diff_normals.ToString());
            Console.WriteLine(not_enough_points_count.ToString() + " points did not have sufficient nearby points to calculate normals");
            long not_matched = 0;
            max_ticks = reference_slope.Count;
            current_ticks = 0;
            var answer = reference_slope.AsParallel()
                .Select(rc =>
                {
                    // Select the nearest neighbour in the normal directions
                    var search_radius = _neighbour_search_radius_for_distance(rc.R);
                    var point = tree.FindClosestPointWithin(rc, search_radius);

                    IDisplacedPoint ret;
                    // A reference point is only matched if the nearest changed point lies within
                    // the radius and also has a normal.
                    if (point != null && point_normals.ContainsKey(point))
                    {
                        var closestPointNormal = point_normals[point];

                        var cPointPlane = new PointsLib.Maths.Plane(point, closestPointNormal);

                        // The displacement runs from the reference point to where the line along
                        // the normal meets the fitted plane, so it measures movement normal to the
                        // surface.
                        var displacement = cPointPlane.CrossingPoint(rc, closestPointNormal).AsVector3d() - rc.AsVector3d();
                        ret = MonitoringPointFactory.CreateDisplacedPoint(rc, displacement);
                    }
                    else
                    {
                        System.Threading.Interlocked.Increment(ref not_matched);
                        ret = null;
                    }
                    System.Threading.Interlocked.Increment(ref current_ticks);

                    if (current_ticks % 25000 == 0)
                    {
                        var te = new CumulativeTickEventArgs(PointsLib.Localisation.locals.SCDET_DETECTING_CHANGES, current_ticks, max_ticks);
                        ProgressTracker.OnTick(te);
                    }
                    return ret;
                })
                .Where(dp => dp != null)
                .ToDictionary(dp => dp.ReferencePoint, dp => dp);

            var end = DateTime.Now;
            var diff_matching = (end - end_normals);
            var diff_total = (end - start);
            Console.WriteLine("Neighbour matching took " + diff_matching.ToString());
            Console.WriteLine("Total time " + diff_total.ToString());
            Console.WriteLine(not_matched.ToString() + " points could not be matched to a nearest neighbour");
            return answer;
        }

        /// <summary>
        /// Returns a dscription string
        /// </summary>
        /// <returns></returns>
        public string GetDescriptionString()
        {
            return LocalisationLib.Monitoring.SLOPE_SPATIAL_TREE_CHANGE_DETECTOR_WITH_FUNC;
        }

        private void receiveUpdateTickNotification(object sender, TickEventArgs te)
        {
            var tracker = sender as INotifyProgressTick;
            if (tracker != null)
            {
                tracker.OnTick(te);
            }
        }
    }
}
