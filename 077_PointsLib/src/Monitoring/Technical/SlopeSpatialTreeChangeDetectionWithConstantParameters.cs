using System;
using System.Collections.Generic;
using System.Text;
using MathsLib;
using System.Linq;
using System.Linq.Expressions;
using PointsLib.Async;
using PointsLib.Localisation;
using LocalisationLib;

namespace PointsLib.Monitoring.Technical
{
    /// <summary>
    /// A change detector using constant-value parameters instead of these being dynamically queried by the
    /// computational class.
    /// </summary>
    public class SlopeSpatialTreeChangeDetectionWithConstantParameters : ISlopeChangeDetector, IProgressTrackable
    {
        /// <summary>
        /// Every public operation delegates to this detector; the wrapper only validates arguments
        /// and fixes its parameters.
        /// </summary>
        private SlopeSpatialTreeChangeDetection _wrapped_change_detector;

        /// <summary>
        /// Stored only so the constant can be read back and described; the wrapped detector
        /// captures the constructor argument, not this field.
        /// </summary>
        private double _normal_search_radius;
        /// <summary>
        /// The radius in which to look for neighbouring points in the source slope model.
        /// </summary>
        public double NormalSearchRadius => _normal_search_radius;

        private double _neighhbour_search_radius;
        /// <summary>
        /// The radius in which to look for neighbouring points in the source slope model.
        /// </summary>
        public double NeighbourSearchRadius => _neighhbour_search_radius;

        private double _partition_scale;
        /// <summary>
        /// The parameter to the BSP partition function.
        /// </summary>
        public double PartitionScale => _partition_scale;

        /// <summary>
        /// Attempts to identify which points have been subject to change, as well as the nature of the change
        /// (Displacement) through the use of a reference slope model.
        /// </summary>
        /// <param name="reference_slope">The reference slope model, containing the original state of the slope.</param>
        /// <param name="changed_slope">The altered slope model, containing the current state of the slope.</param>
        /// <returns>A collection of points and the nature of the change in space.</returns>
        public IDictionary<IMonitorable, IDisplacedPoint> FindChangeInSlope(I3DPointSet<IMonitorable> reference_slope, I3DPointSet<IMonitorable> changed_slope)
        {
            // Nulls are rejected here so the caller sees the parameter name of this method rather
            // than a failure inside the wrapped detector.
            if (reference_slope == null) throw new ArgumentNullException("reference_slope");
            if (changed_slope == null) throw new ArgumentNullException("changed_slope");

            return _wrapped_change_detector.FindChangeInSlope(reference_slope, changed_slope);
        }

        /// <summary>
        /// Creates a set of points with zero change in comparison to the given monitorable points.
        /// Can be used to normalise to a monitorable point set.
        /// </summary>
        /// <param name="displacedPoints">The displaced points to base the zero-change points set on.</param>
        /// <param name="monitorablePoints">The monitorble points to normalise to.</param>
        /// <returns>A collection of displaced points mapped to monitorable points.</returns>
        public IDictionary<IMonitorable, IDisplacedPoint> CreateNoChangePointSet(IEnumerable<IDisplacedPoint> displacedPoints,
            I3DPointSet<IMonitorable> monitorablePoints, Action<string> action)
        {
            // The action argument is not checked and is passed through as given.
            if (displacedPoints == null) throw new ArgumentNullException("displacedPoints");
            if (monitorablePoints == null) throw new ArgumentNullException("monitorablePoints");

            return _wrapped_change_detector.CreateNoChangePointSet(displacedPoints, monitorablePoints, action);
        }

        /// <summary>
        /// Gets the tick progression tracker of the wrapped change detector.
        /// </summary>
        public INotifyProgressTick ProgressTracker => _wrapped_change_detector.ProgressTracker;

        /// <summary>
        /// Creates a change-detector that uses the spatial BSP tree to find area surrounding the current survey area, and uses parameters
        /// for their respective methods to compute a displaced point for each surface point.
        /// </summary>
        public SlopeSpatialTreeChangeDetectionWithConstantParameters(double normal_search_radius, double neighbour_search_radius, double partition_scale)
        {
            // All three parameters must be strictly positive; zero or a negative value throws
            // before anything is built, so no half-constructed wrapper exists.
            if (normal_search_radius <= 0.0)
                throw new ArgumentException("normal_search_radius", locals.VALUE_MUST_BE_GREATER_THAN_ZERO);
               
            if (neighbour_search_radius <= 0.0)
                throw new ArgumentException("neighbour_search_radius", locals.VALUE_MUST_BE_GREATER_THAN_ZERO);

            if (partition_scale <= 0.0)
                throw new ArgumentException("partition_scale", locals.VALUE_MUST_BE_GREATER_THAN_ZERO);

            _normal_search_radius = normal_search_radius;
            _neighhbour_search_radius = neighbour_search_radius;
            _partition_scale = partition_scale;

            // The lambdas ignore their argument and return the constructor values, so every point
            // is searched with the same radii.
            _wrapped_change_detector = new SlopeSpatialTreeChangeDetection
                (d => normal_search_radius, d => neighbour_search_radius, partition_scale);
        }

        /// <summary>
        /// Gets the description string of this change detector.
        /// </summary>
        /// <returns>The description string of this change detector.</returns>
        public string GetDescriptionString()
        {
            // The partition scale is not included in the description, so two detectors differing
            // only in it describe themselves identically.
            StringBuilder desc = new StringBuilder(LocalisationLib.Monitoring.SLOPE_SPATIAL_TREE_CHANGE_DETECTOR);
            desc.Append(" " + LocalisationLib.Monitoring.NORMAL_RADIUS + " " + NormalSearchRadius.ToString("0.000"));
            desc.Append(" " + LocalisationLib.Monitoring.NEIGHBOURHOOD_RADIUS + " " + NeighbourSearchRadius.ToString("0.000"));
            return desc.ToString();
        }
    }
}
