/*
 * Removes outliers from a point cloud one axis at a time, in the order X, Y, Z, using the
 * interquartile-range test in Statistical. Filter copies the input into a list and passes that
 * list by ref to RemoveOutliersByDimension. That method sorts the list by the chosen axis, then
 * removes one reported index at a time until the test finds nothing. Each later axis sees only the
 * points that survived the earlier passes.
 */
using PointsLib.Localisation;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilitiesLib.Maths;

namespace PointsLib.Filtering
{
    /// <summary>
    /// Extract points from a point-cloud if they're further than a given multiple of inter-quartile ranges
    /// from the rest.
    /// </summary>
    partial class FilterByInterQuartileRange<T> : IPointFilter<T>
        where T : I3DCoordinate
    {
        public string FilterName { get { return "Filter by Interquartile Range"; } }

        public string FilterState { get { return ""; } }

        /// <summary>
        /// Multiplier handed to the interquartile-range test; the default is 1.5.
        /// </summary>
        public double ThresholdMultiplier { get; set; } = 1.5;

        public IEnumerable<T> Filter(IEnumerable<T> points)
        {
            var points_clone = points.ToList();
            RemoveOutliersByDimension(ref points_clone, (x) => x.X);
            RemoveOutliersByDimension(ref points_clone, (x) => x.Y);
            RemoveOutliersByDimension(ref points_clone, (x) => x.Z);

            return points_clone;
        }

        private void RemoveOutliersByDimension<T0>(ref List<T0> points, Func<I3DCoordinate,double> dimension) where T0 : I3DCoordinate
        {
            // Sorting replaces the caller's list with a new one, so indexes reported for the
            // sorted values line up with this list.
            points = points.OrderBy((x) => dimension(x)).ToList();
            bool contains_outliers = true;
           
            while (contains_outliers)
            {
                var median = points.Select((x) => dimension(x)).Average();
                // The array is rebuilt from the current list on every pass, so the index the test
                // reports always refers to the list after the previous removal.
                if (Statistical.FindOutlierUsingInterquartileRange(points.Select((x) => dimension(x)).ToArray(), median, out int index, ThresholdMultiplier))
                {
                    points.RemoveAt(index);
                }                 
                else
                {
                    contains_outliers = false;
                }
                    
            }            
        }
    }
}
