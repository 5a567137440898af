/*
 * Keeps the points whose local neighbourhood is more, or less, linear than a threshold. The
 * constructor validates and stores the search settings. Filter builds one spatial partition of the
 * whole input. It then checks each point in parallel: it asks the tree for the k nearest
 * neighbours within the search radius, where k is the minimum-neighbours value, and compares a PCA
 * linearity score of that set with the threshold. The IsAbove flag of the selection rule decides
 * which side of the threshold is kept. Fields are serialised under their DataContract names.
 */
using System.Collections.Generic;
using System;

using PointsLib.Maths;
using PointsLib.Localisation;
using PointsLib.DataStructures;
using System.Runtime.Serialization;
using System.Linq;

namespace PointsLib.Filtering
{
    [DataContract]
    /// <summary>
    /// Extract points from a point-cloud based on "surface primitive" description provided by local curvature.
    /// </summary>
    public partial class FilterByLocalCurvature<T> : IPointFilter<T>
        where T : I3DCoordinate
    {
        /// <summary>
        /// Passed to the tree as k; the later count test compares against the fixed value 5, not
        /// this field.
        /// </summary>
        [DataMember(Name = "MinimumNeighbours")]
        private int _minimum_neighbours;

        [DataMember(Name = "SearchRadius")]
        private double _search_radius;

        [DataMember(Name = "PartitionScale")]
        private double _partition_scale;

        [DataMember(Name = "Threshold")]
        private double _threshold;

        [DataMember(Name = "SelectionRule")]
        private FilterSelection _selection_rule;

        public string FilterName { get { return "Local Curvature Filter"; } }

        public string FilterState { get { return ""; } }


        /// <summary>
        /// Values of zero or less for the neighbour count, the radius or the partition scale throw
        /// before any field is set.
        /// </summary>
        public FilterByLocalCurvature(int minimum_neighbours, double search_radius, double partition_scale, double threshold, FilterSelection selection_rule)
        {
            if (minimum_neighbours < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(minimum_neighbours), locals.MINIMUM_NEIGHBOURS_MUST_BE_GREATER_THAN_ZERO);
            }
            if (search_radius <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(search_radius), locals.RADIUS_MUST_BE_GREATER_THAN_ZERO);
            }
            if (partition_scale <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(partition_scale), locals.VALUE_MUST_BE_GREATER_THAN_ZERO);
            }
            if (threshold < 0 && threshold > 1)
            {
                throw new ArgumentOutOfRangeException(nameof(threshold), locals.THRESHOLD_MUST_BE_BETWEEN_0_AND_1);
            }
            if (selection_rule == null)
            {
                throw new ArgumentNullException(nameof(selection_rule));
            }

            _minimum_neighbours = minimum_neighbours;
            _partition_scale = partition_scale;
            _search_radius = search_radius;
            _threshold = threshold;
            _selection_rule = selection_rule;
        }

        /// <summary>
        /// Filter a collection of I3DCoordinate objects by the linearity of their local neighbourhood
        /// relative to the threshold, keeping only points with more than five neighbours.
        /// </summary>
        /// <param name="points">Collection of I3DCoordinate Points</param>
        /// <returns></returns>
        public IEnumerable<T> Filter(IEnumerable<T> points)
        {
            // The tree is built once per call and shared by every parallel lookup below. The query
            // is lazy, so the per-point work runs only when the caller enumerates the result.
            ISpatialTree<T> tree = points.AsI3DPointSet().SpatiallyPartionAtScale(_partition_scale);
            // PLINQ without AsOrdered, so the kept points may come back in a different order from
            // the input.
            return points.AsParallel().Where((pt) =>
            {
                var local_points = tree.FindKNearestNeighboursToPointWithinD(pt, _minimum_neighbours, _search_radius).AsI3DPointSet();

                // Example with threshold 0.8 and eight neighbours: when IsAbove is set, a
                // linearity of 0.9 is kept and exactly 0.8 is dropped. Otherwise 0.8 is kept.
                // Either way, points with five or fewer neighbours are dropped.
                if (_selection_rule.IsAbove && local_points.Count > 5)
                    return PrincipleComponentAnalysis.GetLinearity(local_points) > _threshold;
                else
                    return local_points.Count > 5 && PrincipleComponentAnalysis.GetLinearity(local_points) <= _threshold;
            });
     
        }
    }
}
