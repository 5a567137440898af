using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using PointsLib.Localisation;

namespace PointsLib.Monitoring
{
    /// <summary>
    /// This static class is the central junction for creating
    /// Please remember to register new <see cref="ISlopeChangeDetector"/> objects here
    /// </summary>
    public static class SlopeChangeDetectorFactory
    {
        /// <summary>
        /// Creates an SlopeChangeDetectorFactory implementation from the qualified type name of that implementation
        /// </summary>
        /// <param name="change_detector_type_str">The name of the implementation type</param>
        /// <returns></returns>
        public static ISlopeChangeDetector CreateFromQualifiedNameAndPoints(string change_detector_type_str)
        {
            if (change_detector_type_str == null) { throw new ArgumentNullException("change_detector_type_str"); }

            // Type.GetType returns null rather than throwing when the name cannot be resolved, so
            // the interface check below needs a resolvable assembly qualified name.
            var change_detector_type = Type.GetType(change_detector_type_str);
            if (change_detector_type == null) { throw new InvalidOperationException("The specified type could not be found"); }

            // Check it is a valid implementation
            if (!change_detector_type.GetInterfaces().Contains(typeof(ISlopeChangeDetector)))
            {
                throw new InvalidOperationException("The specified type does not implement ISlopeChangeDetector");
            }

            // Only a public parameterless constructor is found, so detectors that need radius
            // functions or scales cannot be built through this method.
            var constructor = change_detector_type.GetConstructor(new Type[] { });

            if (constructor == null)
            {
                throw new InvalidOperationException("The specified type does not have a constructor that takes no arguments");
            }
            // The cast cannot fail to a null here because the interface check above has already
            // passed.
            return constructor.Invoke(new object[] { }) as ISlopeChangeDetector;
        }

        /// <summary>
        /// Creates a new default Slope change detector
        /// </summary>
        /// <returns></returns>
        public static ISlopeChangeDetector CreateDefaultChangeDetector()
        {
            // The default detector uses its built in radius functions, partition scale and normal
            // point count.
            return new Technical.SlopeSpatialTreeChangeDetection();
        }

        /// <summary>
        /// Creates a new <see cref="ISlopeChangeDetector"/> object with specific distance appropriate search radiuses
        /// </summary>
        /// <param name="normal_search_radius_for_distance">Inputs the radius of the point from the scanner origin and determines the appropriate normal search radius</param>
        /// <param name="neighbour_search_radius_for_distance">Inputs the radius of the point from the scanner origin and determines the appropriate neighbour search radius</param>
        /// <param name="octree_scale">The partition scale to use for the spatial tree search</param>
        /// <returns>Returns an appropriate <see cref="ISlopeChangeDetector"/> object</returns>
        /// <exception cref="ArgumentNullException">Thrown if any argument is null</exception>
        /// <exception cref="ArgumentException">Thrown if <paramref name="octree_scale"/> is not greater than 0</exception>
        public static ISlopeChangeDetector CreateSlopeSpatialTreeChangeDetectior(Expression<Func<double, double>> normal_search_radius_for_distance, Expression<Func<double,double>> neighbour_search_radius_for_distance, double octree_scale)
        {
            if (normal_search_radius_for_distance == null) { throw new ArgumentNullException("normal_search_radius_for_distance"); }
            if (neighbour_search_radius_for_distance == null ) { throw new ArgumentNullException("neighbour_search_radius_for_distance"); }
            // Only the scale is range checked; the radius functions are compiled later and their
            // results for a given distance are never validated.
            if (octree_scale <= 0) { throw new ArgumentException("octree_scale", locals.VALUE_MUST_BE_GREATER_THAN_ZERO); }

            return new Technical.SlopeSpatialTreeChangeDetection(normal_search_radius_for_distance,neighbour_search_radius_for_distance,octree_scale);
        }

        /// <summary>
        /// Creates a Slope Change Detector with constant search radiuses for normal and neighbour finding
        /// </summary>
        /// <param name="normal_search_radius">The radius to use for normal searching</param>
        /// <param name="neighbour_search_radius">The radius to use for neighbour searching</param>
        /// <param name="partition_scale">The scale to use for spatial tree node creation</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Thrown if <paramref name="normal_search_radius"/> is not greater than 0</exception>
        /// <exception cref="ArgumentException">Thrown if <paramref name="neighbour_search_radius"/> is not greater than 0</exception>
        /// <exception cref="ArgumentException">Thrown if <paramref name="partition_scale"/>is not greater than 0</exception>
        public static ISlopeChangeDetector CreateSlopeSpatialTreeChangeDetectiorWithConstantParameters(double normal_search_radius, double neighbour_search_radius, double partition_scale)
        {
            // All three values must be strictly positive; zero is rejected along with negatives.
            if (normal_search_radius <= 0) { throw new ArgumentException("normal_search_radius", locals.VALUE_MUST_BE_GREATER_THAN_ZERO); }
            if (neighbour_search_radius <= 0) { throw new ArgumentException("neighbour_search_radius", locals.VALUE_MUST_BE_GREATER_THAN_ZERO); }
            if (partition_scale <= 0) { throw new ArgumentException("partition_scale", locals.VALUE_MUST_BE_GREATER_THAN_ZERO); }
            return new Technical.SlopeSpatialTreeChangeDetectionWithConstantParameters(normal_search_radius,neighbour_search_radius,partition_scale);
        }
    }
}
