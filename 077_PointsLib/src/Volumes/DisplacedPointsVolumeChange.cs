/*
 * Holds two volume estimates for a set of points, each with a displacement from a reference
 * position. DisplacedPointsVolumeChange is marked Obsolete with error set, so any code that uses
 * it fails to compile. Its ComputeVolume triangulates a projection of the points and builds eight
 * triangles per triangle, joining each displaced triangle to its reference triangle.
 * DisplacedPointVolumeByPlane instead gives each point a disc area from its nearby reference
 * points, multiplies it by the displacement length, divides by the neighbour count, and sums over
 * all points.
 */
using PointsLib.Triangulations;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using PointsLib.Monitoring;
using MathsLib;
using PointsLib.DataStructures;
using System.Collections.Concurrent;

namespace PointsLib.Volumes
{
    /// <summary>
    /// Passing true makes every reference to this class a compile error rather than a warning.
    /// </summary>
    [Obsolete("Old method feature mixture of to methodolgies", true)]
    public class DisplacedPointsVolumeChange
    {
        private IDisplacedPointSet<IDisplacedPoint> _points;

        public DisplacedPointsVolumeChange(IDisplacedPointSet<IDisplacedPoint> points)
        {
            if (System.Object.ReferenceEquals(points, null))
            {
                throw new System.ArgumentNullException("points");
            }

            _points = points;
        }

        private void ComputeVolume()
        {
            // A triangle whose normal has a positive dot product with its centre vector is
            // reversed, so every triangle used has its normal pointing away from that direction.
            var volume = TriangulationFactory.DelaunayTriangulationFromProjection(Projection2DFactory.CreateEquirectangularProjection<I3DCoordinate, I2DCoordinate>(_points.Cast<I3DCoordinate>().AsI3DPointSet(), (x, y) => CoordinateFactory.Create2DCartesian(x, y))).Triangles
                .Select(triangle => (triangle.Normal.Dot(triangle.CentrePoint.AsVector3d()) > 0) ? triangle.Reverse : triangle)
                .SelectMany(triangle =>
                {
                    var top = TriangleFactory.CreateWhiteColourableTriangle(triangle.Vertex1, triangle.Vertex2, triangle.Vertex3);

                    // The casts throw if a vertex is not an IDisplacedPoint; ReferencePoint gives
                    // the matching base position.
                    var displacedTop = TriangleFactory.CreateWhiteColourableTriangle(((IDisplacedPoint)triangle.Vertex1).ReferencePoint, ((IDisplacedPoint)triangle.Vertex2).ReferencePoint, ((IDisplacedPoint)triangle.Vertex3).ReferencePoint);

                    // Eight triangles: the displaced triangle, the reversed reference triangle,
                    // and two triangles for each of the three side faces between them.
                    var triangles = new List<IColourableTriangle>
                    {
                        top,
                        displacedTop.Reverse,
                        TriangleFactory.CreateWhiteColourableTriangle(triangle.Vertex2, triangle.Vertex1, displacedTop.Vertex1),
                        TriangleFactory.CreateWhiteColourableTriangle(triangle.Vertex3, triangle.Vertex2, displacedTop.Vertex2),
                        TriangleFactory.CreateWhiteColourableTriangle(triangle.Vertex1, triangle.Vertex3, displacedTop.Vertex3),
                        TriangleFactory.CreateWhiteColourableTriangle(displacedTop.Vertex1, displacedTop.Vertex2, triangle.Vertex2),
                        TriangleFactory.CreateWhiteColourableTriangle(displacedTop.Vertex2, displacedTop.Vertex3, triangle.Vertex3),
                        TriangleFactory.CreateWhiteColourableTriangle(displacedTop.Vertex3, displacedTop.Vertex1, triangle.Vertex1)
                    };

                    return triangles;
                });
        }

        public string GetDescriptionString()
        {
            return "DisplacedPointsVolumeChange";
        }
    }

    public class DisplacedPointVolumeByPlane : IVolumeCalculationMethodology
    {
        private IDisplacedPointSet<IDisplacedPoint> _points;
        private double _radius;
        private int _min_neighbours;
        private int _max_neighbours;


        public DisplacedPointVolumeByPlane(IDisplacedPointSet<IDisplacedPoint> points, double neighbour_radius, int minimum_neighbours, int maximum_neighbours)
        {
            if (System.Object.ReferenceEquals(points, null))
            {
                throw new System.ArgumentNullException("points");
            }

            // The radius must be positive, the minimum neighbour count at least 1, and the minimum
            // no larger than the maximum.
            if (neighbour_radius <= 0)
            {
                throw new System.ArgumentException($"neighbour_radius {LocalisationLib.Mathematics.VALUE_MUST_BE_GREATER_THAN_ZERO}");
            }

            if (minimum_neighbours <= 0)
            {
                throw new System.ArgumentException($"minimum_neighbours {LocalisationLib.Mathematics.VALUE_MUST_BE_GREATER_THAN_ZERO}");
            }

            if (minimum_neighbours > maximum_neighbours)
            {
                throw new System.ArgumentException($"minimum_neighbours {LocalisationLib.Mathematics.MUST_BE_LESS_THAN} maximum_neighbours");
            }

            _points = points;
            _radius = neighbour_radius;
            _min_neighbours = minimum_neighbours;
            _max_neighbours = maximum_neighbours;
        }

        public double ComputeVolume()
        {
            // With fewer than three points the volume is 0.
            if (_points.Count < 3)
            {
                return 0;
            }

            // The neighbour search runs over reference positions only, partitioned at a scale of
            // 0.01.
            var tree = _points.Select(dp => dp.ReferencePoint).AsI3DPointSet().SpatiallyPartionAtScale(0.01);

            var volumes = _points.Sum(dp =>
            {
                // At most _max_neighbours reference points are returned, all within _radius of
                // this point's reference position.
                var nearest = tree.FindKNearestNeighboursToPointWithinD(dp.ReferencePoint, _max_neighbours, _radius);

                // A point with fewer than _min_neighbours neighbours adds nothing to the sum.
                if (nearest.Count() < _min_neighbours)
                {
                    return 0;
                }

                var normal = dp.Displacement.Normalised;

                // Neighbours are projected onto the plane through the reference point with this normal. The
                // largest squared distance to the reference point, times pi, is used as a disc
                // area.
                var radius = nearest.Select(pt => pt.AddVector(-(normal.Dot(pt.AsVector3d() - dp.ReferencePoint.AsVector3d())) * normal)).Max(pt => (pt.AsVector3d() - dp.ReferencePoint.AsVector3d()).SqMagnitude) * System.Math.PI;

                // For example, a displacement of length 2, a largest squared distance of 0.25 and
                // 5 neighbours give 2 × 0.7854 / 5 ≈ 0.314.
                return (dp.Displacement.Magnitude * radius) / nearest.Count();
            });

            return volumes;
        }

        /// <summary>
        /// A fixed name for this methodology.
        /// </summary>
        public string GetDescriptionString()
        {
            return "DisplacedPointVolumeByPlane";
        }
    }
}
