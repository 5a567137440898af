using PointsLib.Localisation;
using PointsLib.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PointsLib.Filtering
{
    /// <summary>
    /// Returns the local spatial varience for each point, and returns the points whose local varience lies between or outside a given thresholding factor. 
    /// </summary>
    [DataContract]
    public partial class FilterByLocalSpatialStandardDeviation<T> : IPointFilter<T>
        where T : I3DCoordinate
    {
        [DataMember(Name = "MinimumNeighbours")]
        private int _minimum_neighbours;

        [DataMember(Name = "SearchRadius")]
        private double _search_radius;

        [DataMember(Name = "PartitionScale")]
        private double _partition_scale;

        [DataMember(Name = "LocalMulitplierTollerance")]
        private double _local_muliplier_tolerance;

        public string FilterName { get { return "Local Spatial Standard Deviation Filter"; } }

        public string FilterState { get { return ""; } }

        /// <summary>
        /// Keeps points whose local variance of R lies within tolerance times the spread of the
        /// locals around their mean.
        /// </summary>
        public IEnumerable<T> Filter(IEnumerable<T> points)
        {
            points.Variance((pt) => pt.X * pt.X + pt.Y * pt.Y + pt.Z * pt.Z);

            ISpatialTree<T> tree = points.AsI3DPointSet().SpatiallyPartionAtScale(_partition_scale);

            // Keys on the points themselves, so duplicate points in the input throw.
            var local_varience_2_points = points.ToDictionary((pt) => pt, (pt) => tree.FindKNearestNeighboursToPointWithinD(pt, _minimum_neighbours, _search_radius).Variance((l) => l.R));

            double mean_of_locals = local_varience_2_points.Values.Average();
            // The spread is taken over the local variances themselves, matching the
            // comparison below.
            double std_of_locals = local_varience_2_points.Values.StandardDeviation((l) => l);

            return points.Where((pt) => Math.Abs(local_varience_2_points[pt] - mean_of_locals) < std_of_locals * _local_muliplier_tolerance);
        }
    }
}
