/*
 * Computes a signed volume swept between points and their displaced positions. The points'
 * reference positions are projected equirectangularly to 2D and Delaunay-triangulated. Each
 * triangle's vertices are matched back to their displaced points, and the prism between the
 * triangle and its displaced copy is summed as three tetrahedra. Construct the class with the
 * point set, then call ComputeVolume; fewer than three points give 0.
 */
using MathsLib;
using PointsLib;
using PointsLib.DataStructures;
using PointsLib.Maths;
using PointsLib.Monitoring;
using PointsLib.Monitoring.Analysis;
using PointsLib.Projections.Twod;
using PointsLib.Rendering;
using PointsLib.Triangulations;
using PointsLib.Utility;
using PointsLib.Volumes;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Numerics;

namespace PointsLib.Volumes
{
    public class DisplacePointVolumeByMatchedTriangles : IVolumeCalculationMethodology
    {
        IDisplacedPointSet<IDisplacedPoint> _points;

        /// <summary>
        /// A null set throws here, so ComputeVolume can rely on _points being set.
        /// </summary>
        public DisplacePointVolumeByMatchedTriangles(IDisplacedPointSet<IDisplacedPoint> points)
        {
            if (points == null)
                throw new ArgumentNullException(nameof(points));
            _points = points;
        }

        public double ComputeVolume()
        {
            if (_points.Count < 3)
                return 0.0;
            var triangles = TriangulationFactory.DelaunayTriangulationFromProjection(
                Projection2DFactory.CreateEquirectangularProjection<I3DCoordinate, I2DCoordinate>(
                    _points.Select(dp => dp.ReferencePoint).Cast<I3DCoordinate>().AsI3DPointSet<I3DCoordinate>(),
                    (x, y) => CoordinateFactory.Create2DCartesian(x, y)));
            return triangles.Triangles.Sum(t => {
                // Each vertex is matched with == against ReferencePoint by a linear search; First
                // throws if no point matches.
                var pnt1 = _points.First(dp => dp.ReferencePoint == t.Vertex1);
                var pnt2 = _points.First(dp => dp.ReferencePoint == t.Vertex2);
                var pnt3 = _points.First(dp => dp.ReferencePoint == t.Vertex3);
                // Each triple product below is six times a tetrahedron's signed volume. Example:
                // the unit right triangle at z 0 moved by (0,0,1) gives terms 1, 1 and 1, so 3/6 =
                // 0.5, its area 0.5 times height 1. Reversing the winding or the displacement
                // flips the sign, so opposite movements can cancel.
                var p1 = pnt1.AsVector3d();
                var p2 = pnt2.AsVector3d();
                var p3 = pnt3.AsVector3d();
                // d1 to d3 are the points' positions moved by their Displacement vectors.
                var d1 = pnt1.AsVector3d() + pnt1.Displacement;
                var d2 = pnt2.AsVector3d() + pnt2.Displacement;
                var d3 = pnt3.AsVector3d() + pnt3.Displacement;

                if (0.0 <= pnt1.Displacement.Dot(pnt2.Displacement * pnt1.Displacement.Dot(pnt2.Displacement)))
                {
                    // The prism between the reference and displaced triangles is split into the
                    // tetrahedra (p1, p2, p3, d1), (p2, p3, d1, d2) and (p3, d1, d2, d3).
                    return (1.0 / 6.0)*
                       ((p2 - p1).Dot((p3 - p1).Cross(d1 - p1))
                    +  (p3 - p2).Dot((d1 - p2).Cross(d2 - p2))
                    +  (d1 - p3).Dot((d2 - p3).Cross(d3 - p3)));

                }
                else
                {
                    throw new NotSupportedException();
                }

            });
        }

        /// <summary>
        /// Fixed label naming this methodology.
        /// </summary>
        public string GetDescriptionString()
        {
            return "DisplacePointVolumeByMatchedTriangles";
        }
    }
}
