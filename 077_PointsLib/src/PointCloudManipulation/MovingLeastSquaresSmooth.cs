/*
 * Smooths a point cloud by handling each point together with its neighbours from a spatial tree.
 * SmoothMe builds the tree at OctreeScale and resets the shared _smoothed_points bag. It then runs
 * point_smooth in parallel for every point, passing the neighbour list found with k =
 * MinNeighbours within NeighboursRadius. The bag's contents become the returned set. Because the
 * bag is a field, its contents belong to the latest SmoothMe call.
 */
using MathsLib;
using MathsLib.Filters.Fitting;
using PointsLib.DataStructures;
using PointsLib.Localisation;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace PointsLib.PointCloudManipulation
{
    public partial class MovingLeastSquaresSmooth<T> where T:IDeepCloneable3DCoordinate<T>
    {
        private double _neighbours_radius;
        /// <summary>
        /// Zero or negative values are rejected with InvalidOperationException; the same rule
        /// applies to OctreeScale and MinNeighbours.
        /// </summary>
        public double NeighboursRadius
        {
            get
            {
                return this._neighbours_radius;
            }
            set
            {
                if (value <= 0)
                {
                    throw new InvalidOperationException(locals.RADIUS_MUST_BE_GREATER_THAN_ZERO);
                }
                this._neighbours_radius = value;
            }
        }

        /// <summary>
        /// Gets or sets the octree scale used for the mls algorithm
        /// </summary>
        /// <value>The octree scale.</value>
        private double _octree_scale;
        public double OctreeScale
        {
            get
            {
                return this._octree_scale;
            }
            set
            {
                if (value <= 0)
                {
                    throw new InvalidOperationException(locals.VALUE_MUST_BE_GREATER_THAN_ZERO);
                }
                this._octree_scale = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum required number of neighbours to deem a particular location valid.
        /// </summary>
        /// <value>The min neighbours.</value>
        int _min_neighbours;
        public int MinNeighbours
        {
            get
            {
                return this._min_neighbours;
            }
            set
            {
                if (value <= 0)
                {
                    throw new InvalidOperationException(locals.MINIMUM_NEIGHBOURS_MUST_BE_GREATER_THAN_ZERO);
                }
                this._min_neighbours = value;
            }
        }
        bool _discard_points_with_insufficient_neighbours;
        public bool DiscardPointsWithInsufficientNeighbours
        {
            get
            {
                return this._discard_points_with_insufficient_neighbours;
            }
            set
            {
                this._discard_points_with_insufficient_neighbours = value;
            }
        }

        private ConcurrentBag<T> _smoothed_points;

        /// <summary>
        /// Assigns the fields directly, so the setters' greater-than-zero checks do not apply to
        /// these arguments.
        /// </summary>
        public MovingLeastSquaresSmooth(double octree_scale, double neighbours_radius, int min_neighbours, bool discard_points_with_insufficient_neighbours)
        {
            this._neighbours_radius = neighbours_radius;
            this._octree_scale = octree_scale;
            this._min_neighbours = min_neighbours;
            this._discard_points_with_insufficient_neighbours = discard_points_with_insufficient_neighbours;
        }

        public I3DPointSet<T> SmoothMe(I3DPointSet<T> points)
        {
            var tree = points.SpatiallyPartionAtScale(this.OctreeScale);
            // A fresh bag is made for each call. ConcurrentBag accepts adds from many threads and
            // keeps no order, so the returned set need not follow the input order.
            this._smoothed_points = new ConcurrentBag<T>();
            points.AsParallel().ForAll(p =>
            {
                // ToList materialises the neighbours before point_smooth receives them.
                var nearest_neighbours = tree.FindKNearestNeighboursToPointWithinD(p,this.MinNeighbours,this.NeighboursRadius).ToList();
                point_smooth(p, nearest_neighbours);

            });
            return PointSet3DFactory.CreatePointSet(this._smoothed_points);
        }
        /// <summary>
        /// Computes exp(−½((value−μ)/σ)²)/(πσ). At value = μ with σ = 1 this gives 1/π ≈ 0.318, and
        /// one σ away it falls to about 0.193.
        /// </summary>
        private double guassian(double value, double sigma, double mu){
            return Math.Exp(-0.5 * (((value - mu) / sigma) * ((value - mu) / sigma))) / (Math.PI * sigma);
        }
    }
}
