using PointsLib.DataStructures;
using PointsLib.Maths;
using PointsLib.Localisation;
using MathsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
namespace PointsLib.Filtering
{
	/// <summary>
	/// A filter for filtering points that have a normal that angle is >= the given threshold
	/// to the normal of the neighbours local surface normal.
	/// </summary>
	/// <typeparam name="T">Type of point being filterd.</typeparam>
	[DataContract]
	internal partial class FilterByNormals<T> : IPointFilter<T> where T : I3DCoordinate
	{

		[DataMember(Name = "MinimumNeighbours")]
		private int _minimum_neighbours;
		[DataMember(Name = "SearchRadius")]
		private double _search_radius;
		[DataMember(Name = "PartitionScale")]
		private double _partition_scale;
        [DataMember(Name = "Facing")]
        private Vector3d _facing;
        [DataMember(Name = "ThresholdAngleRad")]
        private double _threshold_angle;
        [DataMember(Name = "SelectionRule")]
        private FilterSelection _selection_rule;

		/// <summary>
		/// The filter name used to idnetify this filter
		/// </summary>
		public string FilterName
		{
			get { return "Normal Filter"; }
		}
		public string FilterState
		{
			get { return ""; }
		}

        /// <summary>
        /// Every argument is validated up front so a bad configuration fails when the filter is
        /// built, not partway through filtering a cloud.
        /// </summary>
        internal FilterByNormals(int minimum_neighbours, double search_radius, double partition_scale, Vector3d facing, Angle threshold_angle, FilterSelection selection_rule)
        {
            if (minimum_neighbours < 1)
                throw new ArgumentOutOfRangeException("minimum_neighbours", locals.MINIMUM_NEIGHBOURS_MUST_BE_GREATER_THAN_ZERO);

            if (search_radius <= 0)
                throw new ArgumentOutOfRangeException("search_radius", locals.RADIUS_MUST_BE_GREATER_THAN_ZERO);

            if (partition_scale <= 0)
                throw new ArgumentOutOfRangeException("partition_scale", locals.VALUE_MUST_BE_GREATER_THAN_ZERO);

            if (facing == null)
                throw new ArgumentNullException("facing");

            // A zero-length facing vector cannot be normalised, so it is rejected before
            // Normalised is used below.
            if (facing.Magnitude == 0)
                throw new ArgumentException("facing", locals.VECTOR_MAGNITUDE_MUST_BE_GREATER_THAN_ZERO);
                
            // Only zero is rejected; the angle is stored in radians and compared directly with the
            // folded angle in Filter.
            if ((double)threshold_angle == 0)
                throw new ArgumentOutOfRangeException("threshold_angle", locals.ANGULAR_THRESHOLD_MUST_BE_GREATER_THAN_ZERO);

            if (selection_rule == null)
                throw new ArgumentNullException("selection_rule");

            this._minimum_neighbours = minimum_neighbours;
            this._partition_scale = partition_scale;
            this._search_radius = search_radius;
            // Stored as a unit vector so the angle comparison does not depend on the length of the
            // vector the caller passed.
            this._facing = facing.Normalised;
            this._threshold_angle = (double)threshold_angle;
            this._selection_rule = selection_rule;
        }

		/// <summary>
		/// This method filters the given enumerable collection of <see cref="ILaserBasePoint"/>
		/// and removes or copies the points that meet the intiial requirements. Iterations of this
		/// method might give different results depending on the state of the filter. for example a 
		/// fitler that tags points would first flag the points and then point remove the points next.
		/// </summary>
		/// <param name="points">Enumerable collection of <see cref="ILaserBasePoint"/> to be filtered.</param>
		/// <returns>Filtered enumerable collection of <see cref="ILaserBasePoint"/></returns>
		public System.Collections.Generic.IEnumerable<T> Filter(System.Collections.Generic.IEnumerable<T> points)
        {
            // The tree is built once over the whole input before filtering, so points are
            // enumerated at least twice; a single-pass sequence would be consumed by this line.
            var tree = points.AsI3DPointSet().SpatiallyPartionAtScale(_partition_scale);

            return points.Where
            (
                pt =>
                {
                    // At most 8 neighbours (or the minimum count, if larger) inside the search radius
                    // are used for the plane fit; points with fewer than the minimum are not selected.
                    var neighbours = tree.FindKNearestNeighboursToPointWithinD(pt, Math.Max(8, _minimum_neighbours), _search_radius);
                    if (neighbours.Count() < _minimum_neighbours)
                        return false;
                    double angle = (double)PointsLib.Maths.PlaneFitting.FitNormalToPoints(neighbours.AsI3DPointSet()).AngleBetween(_facing);
                    // Angles of 90 degrees or more are folded to pi minus the angle, so the normal's
                    // sign does not affect the comparison.
                    angle = angle < Math.PI / 2 ? angle : Math.PI - angle;    // NOTE - since normals are in both directions we ignore >= 90 deg.
                    // The returned sequence is lazy: the neighbour search and plane fit run for
                    // each point only as the result is enumerated.
                    return _selection_rule.IsAbove ? angle > _threshold_angle : angle <= _threshold_angle;
                }
            );
        }
	}
}
