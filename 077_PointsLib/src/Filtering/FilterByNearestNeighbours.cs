using System.Collections.Generic;
using System.Linq;
using System;
using PointsLib.DataStructures;

using PointsLib.Maths;
using System.Runtime.Serialization;
using PointsLib.Localisation;

namespace PointsLib.Filtering
{
    /// <summary>
    /// Filter a collection of I3DCoordinate points by searching their local nearest neighbours search.
    /// </summary>
    [DataContract]
    partial class FilterByNearestNeighbours<T> : IPointFilter<T>
        where T : I3DCoordinate
    {
        [DataMember(Name = "MinimumNeighbours")]
        private int _minimum_neighbours;

        [DataMember(Name = "SearchRadius")]
        private double _search_radius;


        [DataMember(Name = "PartitionScale")]
        private double _partition_scale;

        public string FilterName { get { return "Nearest Neighbour Filter"; } }

        public string FilterState { get { return ""; } }

        /// <summary>
        /// The neighbour count must be at least one, and the radius and partition scale must be
        /// positive.
        /// </summary>
        internal FilterByNearestNeighbours(int minimum_neighbours, double search_radius, double partition_scale)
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
            
            _minimum_neighbours = minimum_neighbours;
            _partition_scale = partition_scale;
            _search_radius = search_radius;
        }

        /// <summary>
        /// Filter a collection of I3DCoordinate objects ensuring:
        /// 1) Their k-Nearest neighbour search within d radius is not less than the given minimum value
        /// </summary>
        /// <param name="points">Collection of I3DCoordinate Points</param>
        /// <returns></returns>
        public IEnumerable<T> Filter(IEnumerable<T> points)
        {
            ISpatialTree<T> tree = points.AsI3DPointSet().SpatiallyPartionAtScale(_partition_scale);
            // Keeps a point only when the search returns the full minimum count within the radius;
            // whether the point itself is counted depends on the tree search.
            return points.Where((pt) => tree.FindKNearestNeighboursToPointWithinD(pt, _minimum_neighbours, _search_radius).Count() >= _minimum_neighbours);
        }
    }
}
