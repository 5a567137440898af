/*
 * Answers planar questions about 2D triangles. Containment uses the signs of the point's signed
 * perpendicular distance from each directed edge, taken in the order v1→v2, v2→v3, v3→v1. Line
 * clipping collects the points where a line meets each edge, removes duplicates and reduces them
 * to the segment the line and triangle share. Small F# function classes wrap per-edge and
 * projection work so they can be passed to ListModule functions.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PointsLib.Triangulations;

namespace PointsLib
{
    public static partial class Triangles2D
    {
        internal static Triangle2DRecord toRecord<T>(T triangle) where T : I2DTriangle =>
            new Triangle2DRecord(PlanarGeometry.toBare(triangle.Vertex1), PlanarGeometry.toBare(triangle.Vertex2), PlanarGeometry.toBare(triangle.Vertex3));

        /// <summary>
        /// The point is strictly inside only when all three signs agree, which works for either
        /// vertex winding. Any zero, such as (0, 1, 1) for a point on the line through v1 and v2,
        /// returns false.
        /// </summary>
        public static bool contains(I2DTriangle triangle, I2DCoordinate point)
        {
            var record = toRecord(triangle);
            var (v1, v2, v3) = (record.FirstPoint, record.SecondPoint, record.ThirdPoint);
            var result = (Math.Sign(signedDistancePerp(v1, v2, point)),
                          Math.Sign(signedDistancePerp(v2, v3, point)),
                          Math.Sign(signedDistancePerp(v3, v1, point)));

            switch (result)
            {
                case (-1, -1, -1):
                case (1, 1, 1):
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true exactly when every nonzero sign agrees and at least one sign is nonzero.
        /// One zero means the point lies on an edge, as with (0, -1, -1), and two zeros mean it
        /// sits at a vertex. (0, 0, 0) is rejected.
        /// </summary>
        public static bool containsInclusive(I2DTriangle triangle, I2DCoordinate point)
        {
            var record = toRecord(triangle);
            var (v1, v2, v3) = (record.FirstPoint, record.SecondPoint, record.ThirdPoint);
            var result = (Math.Sign(signedDistancePerp(v1, v2, point)),
                          Math.Sign(signedDistancePerp(v2, v3, point)), 
                          Math.Sign(signedDistancePerp(v3, v1, point)));
            switch (result)
            {
                case (-1, -1, -1):
                case (-1, -1,  0):
                case ( 0, -1,  0):
                case ( 0, -1, -1):
                case (-1,  0, -1):
                case ( 0,  0,  1):
                case ( 0,  1,  0):
                case ( 1,  0,  0):
                case ( 0,  0, -1):
                case ( 1,  0,  1):
                case ( 1,  1,  0):
                case (-1,  0,  0):
                case ( 0,  1,  1):
                case ( 1,  1,  1):
                    return true;
                default:
                    return false;
            }
        }

        internal static FSharpOption<Tuple<I2DCoordinate, I2DCoordinate>> GetIntersectionSegment(PlanarGeometry.Line line, FSharpList<TwoDEdge> edges, Unit unitVar)
        {
            // Choose keeps only the edges the line actually hits. Distinct then drops points that
            // compare equal, such as a vertex where two edges meet, and counts each of them once.
            var points = ListModule.Distinct(ListModule.Choose(new LineIntersectionMapper(line), edges));
            switch (points.Length)
            {
                case 0:
                    // A null FSharpOption is F#'s None: the line misses the triangle.
                    return null;
                case 1:
                    {
                        var one = points.Head;
                        // A single touching point is returned as a zero-length segment.
                        return FSharpOption<Tuple<I2DCoordinate, I2DCoordinate>>.Some(new Tuple<I2DCoordinate, I2DCoordinate>(one, one));
                    }
                case 2:
                    {
                        var one = points.Head;
                        var two = points.Tail.Head;
                        return FSharpOption<Tuple<I2DCoordinate, I2DCoordinate>>.Some(new Tuple<I2DCoordinate, I2DCoordinate>(one, two));
                    }
                case 3:
                    {
                        var one = points.Head;
                        var two = points.Tail.Head;
                        var three = points.Tail.Tail.Head;
                        // With three distinct points, returns the farthest-apart pair, and the
                        // earlier check wins ties. For example, if one–two is 5, one–three is 3
                        // and two–three is 2, the result is (one, two).
                        if (PlanarGeometry.dist(one, two) >= PlanarGeometry.dist(one, three) && PlanarGeometry.dist(one, two) >= PlanarGeometry.dist(two, three))
                            return FSharpOption<Tuple<I2DCoordinate, I2DCoordinate>>.Some(new Tuple<I2DCoordinate, I2DCoordinate>(one, two));
                        if (PlanarGeometry.dist(one, three) >= PlanarGeometry.dist(one, two) && PlanarGeometry.dist(one, three) >= PlanarGeometry.dist(three, two))
                            return FSharpOption<Tuple<I2DCoordinate, I2DCoordinate>>.Some(new Tuple<I2DCoordinate, I2DCoordinate>(one, three));
                        if (PlanarGeometry.dist(two, three) >= PlanarGeometry.dist(two, one) && PlanarGeometry.dist(two, three) >= PlanarGeometry.dist(three, one))
                            return FSharpOption<Tuple<I2DCoordinate, I2DCoordinate>>.Some(new Tuple<I2DCoordinate, I2DCoordinate>(two, three));
                        break;
                    }
            }
            // Reached when more than three points remain, or when none of the three distance
            // comparisons holds.
            throw new Exception("This should be impossible. There is a mistake in this function");
        }

        public static FSharpOption<Tuple<I2DCoordinate, I2DCoordinate>> tryIntersectLine(I2DTriangle triangle, PlanarGeometry.Line line)
        {
            var edgeList = edges(triangle);
            // Before clipping edge by edge, checks whether the line equals one edge's supporting
            // line under F# structural equality. If it does, that whole edge is returned as the
            // segment.
            if (edgeList.Length == 3)
            {
                foreach (var edge in edgeList)
                {
                    if (PlanarGeometry.lineThrough(edge.startPoint, edge.endPoint).Equals(line, LanguagePrimitives.GenericEqualityComparer))
                    {
                        return FSharpOption<Tuple<I2DCoordinate, I2DCoordinate>>.Some(new Tuple<I2DCoordinate, I2DCoordinate>(edge.startPoint, edge.endPoint));
                    }
                }
            }
            return GetIntersectionSegment(line, edgeList, null);
        }

        [Serializable]
        internal sealed class EdgeEqualityTest : FSharpFunc<TwoDEdge, bool>
        {
            public TwoDEdge edge;

            internal EdgeEqualityTest(TwoDEdge edge)
            {
                this.edge = edge;
            }

            /// <summary>
            /// Matches edges that TwoDEdges.setEqual treats as equal to the stored edge.
            /// </summary>
            public override bool Invoke(TwoDEdge other) => TwoDEdges.setEqual(edge, other);
        }

        [Serializable]
        internal sealed class LineIntersectionMapper : FSharpFunc<TwoDEdge, FSharpOption<I2DCoordinate>>
        {
            public PlanarGeometry.Line line;

            internal LineIntersectionMapper(PlanarGeometry.Line line)
            {
                this.line = line;
            }

            /// <summary>
            /// Returns Some with the crossing point when the line meets this edge, and None
            /// otherwise, in the form Choose expects.
            /// </summary>
            public override FSharpOption<I2DCoordinate> Invoke(TwoDEdge edge) => TwoDEdges.tryIntersectLine(line, edge);
        }
    }
}

namespace Builders
{
    internal static class ProjectionMappers
    {
        [Serializable]
        internal sealed class ProjectionMapper : FSharpFunc<PointsLib.I3DCoordinate, PointsLib.I2DCoordinate>
        {
            public PointsLib.IProjection<PointsLib.I2DCoordinate, PointsLib.I3DCoordinate> projection;

            internal ProjectionMapper(PointsLib.IProjection<PointsLib.I2DCoordinate, PointsLib.I3DCoordinate> projection)
            {
                this.projection = projection;
            }

            /// <summary>
            /// Lets an IProjection be passed to F# list functions that map 3D coordinates to their
            /// 2D counterparts.
            /// </summary>
            public override PointsLib.I2DCoordinate Invoke(PointsLib.I3DCoordinate coord) => projection.Corresponding2DPoint(coord);
        }
    }
}
