using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.Collections.Concurrent;

using PointsLib.Async;
using PointsLib.Triangulations;
using PointsLib.Maths;
using PointsLib.Model;

using MathsLib;

namespace PointsLib.Monitoring.Technical
{
   /// <summary>
   /// Uses the differences in the displacement of triangles in a triangulated reference and the current slope models
   /// to find areas of change in slopes.
   /// </summary>
    [SlopeChangeDetectionMethodoloyAttribute("Triangulation")]
    internal partial class SlopeTriangulationChangeDetection : ISlopeChangeDetector, IProgressTrackable
    {
        private INotifyProgressTick _progress_tracker;

        /// <summary>
        /// Gets the tick progression tracker for this change detector.
        /// </summary>
        public INotifyProgressTick ProgressTracker => _progress_tracker;

        /// <summary>
        /// Creates a new triangluation change detector, using a reference slope model to detect change in this external change detector.
        /// </summary>
        /// <param name="reference_slope">The original model to be used as the reference.</param>
        public SlopeTriangulationChangeDetection(I3DPointSet<IMonitorable> reference_slope)
        {
            // The reference slope argument is not kept; the reference is supplied again to each
            // call of FindChangeInSlope.
            _progress_tracker = ProgressTrackerFactory.CreateTracker();
        }

        /// <summary>
        /// Finds areas in this current state of the slope that have been subject to change through the use of a triangluated reference slope model.
        /// </summary>
        /// <param name="changed_slope">The current state of the slope to be used against this detector's reference model.</param>
        /// <returns></returns>
        public IDictionary<IMonitorable, IDisplacedPoint> FindChangeInSlope(I3DPointSet<IMonitorable> reference_slope, I3DPointSet<IMonitorable> changed_slope)
        {
            // The projection is built from the changed slope, so the triangulation covers the
            // current surface and reference points are projected onto it.
            IProjection<I2DCoordinate, I3DCoordinate> triangulation_projection = Projection2DFactory.CreateEquirectangularProjection
                                                                                <I3DCoordinate, I2DCoordinate>(changed_slope.Cast<I3DCoordinate>().AsI3DPointSet(),
                                                                                (x, y) => CoordinateFactory.Create2DCartesian(x, y));
            return FindChangeInSlope(reference_slope, changed_slope, triangulation_projection);
        }

        /// <summary>
        /// Finds areas in this current state of the slope that have been subject to change through the use of a triangluated reference slope model,
        /// using a user-supplied projection.
        /// </summary>
        /// <param name="changed_slope">The current state of the slope to be used against this detector's reference model.</param>
        /// <param name="triangulation_projection">The projection to use to perform the triangulation.</param>
        /// <returns></returns>
        protected IDictionary<IMonitorable, IDisplacedPoint> FindChangeInSlope(I3DPointSet<IMonitorable> reference_slope, I3DPointSet<IMonitorable> changed_slope,
            IProjection<I2DCoordinate, I3DCoordinate> triangulation_projection)
        {
            // A concurrent dictionary is needed because the parallel loop below writes from
            // several threads at once.
            ConcurrentDictionary<IMonitorable, IDisplacedPoint> point_changes = new ConcurrentDictionary<IMonitorable, IDisplacedPoint>();

            ITriangulation<ITriangle> dt = TriangulationFactory.DelaunayTriangulationFromProjection(triangulation_projection);

            // Counts the reference points once up front so progress can report a fixed total.
            long total_ticks = reference_slope.Count();
            long current_ticks = 0;

            // Each reference point is handled independently in parallel; points that project
            // outside every triangle get no entry in the result.
            reference_slope.AsParallel().ForAll(point =>
            {
                I2DCoordinate point2d = triangulation_projection.TransformPoint(point);
                // Scans all triangles linearly for each point, so cost grows with points times
                // triangles.
                ITriangle t = dt.Triangles.FirstOrDefault(trian => trian.Is2DPointInTriangle(point2d, triangulation_projection));

                if (t != null)
                {
                    Interpolation.InterpolateRangeWithTriangle(t, point2d.X, point2d.Y, triangulation_projection);
                    Vector3d point_change = point.DisplacementToPoint(Maths.Interpolation.InterpolateCoordinateWithTriangle(t, point2d, triangulation_projection));
                    IDisplacedPoint pseudo_point = MonitoringPointFactory.CreateDisplacedPoint(point, point_change);

                    // A later result for the same point replaces an earlier one, so duplicates
                    // keep only the last value written.
                    point_changes.AddOrUpdate(point, pseudo_point, (key, oldvalue) => pseudo_point);
                }

                // Progress fires every 5000 points, e.g. at 5000 and 10000 of 12000; the remaining
                // 2000 raise no final tick.
                Interlocked.Increment(ref current_ticks);
                // The counter is reread after the increment, so a tick can be skipped or repeated
                // when threads interleave.
                if (current_ticks % 5000 == 0)
                {
                    CumulativeTickEventArgs cte = new CumulativeTickEventArgs(Localisation.locals.SCDET_DETECTING_CHANGES, current_ticks, total_ticks);
                    ProgressTracker.OnTick(cte);
                }
            });

            return point_changes;
        }

        private void receiveUpdateTickNotification(object sender, TickEventArgs te)
        {
            INotifyProgressTick tick = sender as INotifyProgressTick;
            if (tick != null)
                tick.OnTick(te);
        }

        /// <summary>
        /// Gets the description string of this change detector.
        /// </summary>
        /// <returns>The description string of this change detector.</returns>
        public string GetDescriptionString()
        {
            return "SlopeTriangulationChangeDetection";
        }
    }
}
