/*
 * Small function objects that carry 2D triangulation data into 3D. PlanarPointPairing pairs each
 * coordinate with its bare planar form. BarePointLifter goes the other way: it looks a bare point
 * up in a triangulation's barePoints, then lifts the recovered coordinate with a 2D-to-3D function
 * such as ProjectedPointConverter, which asks a projection for the matching 3D point.
 * TriangleLifter applies such a bare-point lifter to whole 2D triangle records to build 3D
 * triangles. PointInTrianglePredicate tests one fixed coordinate against any triangle of a
 * triangulation.
 */
using System;
using FSharp.Collections.ParallelSeq;
using Microsoft.FSharp.Core;
using MathsLib;
using PointsLib;
using PointsLib.Expressions;
using PointsLib.Maths;
using PointsLib.Triangulations;

// ReSharper disable once CheckNamespace
namespace Builders
{
    internal static class PlanarGeometryHelpers
    {
        [Serializable]
        internal sealed class PlanarPointPairing : FSharpFunc<I2DCoordinate, Tuple<PlanarGeometry.Bare2DPoint, I2DCoordinate>>
        {
            /// <summary>
            /// Holds no state, so one shared instance serves every call.
            /// </summary>
            internal static readonly PlanarGeometryHelpers.PlanarPointPairing Instance = new PlanarGeometryHelpers.PlanarPointPairing();

            [System.Diagnostics.DebuggerNonUserCode]
            internal PlanarPointPairing()
            {
            }

            public override Tuple<PlanarGeometry.Bare2DPoint, I2DCoordinate> Invoke(I2DCoordinate co)
            {
                // The original coordinate travels beside its bare form, so the full coordinate can
                // still be recovered after work done on bare points.
                return new Tuple<PlanarGeometry.Bare2DPoint, I2DCoordinate>(PlanarGeometry.toBare<I2DCoordinate>(co), co);
            }
        }

        [Serializable]
        internal sealed class ProjectedPointConverter : FSharpFunc<I2DCoordinate, I3DCoordinate>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public IProjection<I2DCoordinate, I3DCoordinate> objectArg;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ProjectedPointConverter(IProjection<I2DCoordinate, I3DCoordinate> objectArg)
            {
                this.objectArg = objectArg;
            }

            public override I3DCoordinate Invoke(I2DCoordinate point)
            {
                // The result depends only on the projection given at construction, and the 2D
                // point is passed to it as is.
                return this.objectArg.Corresponding3DPoint(point);
            }
        }

        [Serializable]
        internal sealed class BarePointLifter : FSharpFunc<PlanarGeometry.Bare2DPoint, I3DCoordinate>
        {
            /// <summary>
            /// There is no constructor here, so both fields must be assigned before Invoke: the
            /// triangulation supplies the bare-to-coordinate lookup and func2 supplies the lift
            /// into 3D.
            /// </summary>
            public DelauneyTriangulation @this;

            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<I2DCoordinate, I3DCoordinate> func2;

            public override I3DCoordinate Invoke(PlanarGeometry.Bare2DPoint x)
            {
                // Two steps: barePoints turns the bare point back into its stored 2D coordinate,
                // then func2 maps that coordinate into 3D.
                return this.func2.Invoke(this.@this.barePoints[x]);
            }
        }

        [Serializable]
        internal sealed class TriangleLifter : FSharpFunc<Triangle2DRecord, ITriangle>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<PlanarGeometry.Bare2DPoint, I3DCoordinate> func;

            [System.Diagnostics.DebuggerNonUserCode]
            internal TriangleLifter(FSharpFunc<PlanarGeometry.Bare2DPoint, I3DCoordinate> func)
            {
                this.func = func;
            }

            public override ITriangle Invoke(Triangle2DRecord triangle)
            {
                // Triangle3D.mappedFrom2D receives the lifter together with the record, so each
                // triangle's 3D vertices come from the same bare-point lookup.
                return Triangle3D.mappedFrom2D<I3DCoordinate>(this.func, triangle);
            }
        }

        [Serializable]
        internal sealed class PointInTrianglePredicate<T> : FSharpFunc<T, bool> where T : PointsLib.Triangulations.ITriangle
        {
            public ITriangulation<T> triangulation;

            public I2DCoordinate coord;

            [System.Diagnostics.DebuggerNonUserCode]
            internal PointInTrianglePredicate(ITriangulation<T> triangulation, I2DCoordinate coord)
            {
                this.triangulation = triangulation;
                this.coord = coord;
            }

            public override bool Invoke(T tri)
            {
                // The same coordinate and point set are used for every triangle, so filtering
                // triangles with this predicate keeps those for which Is2DPointInTriangle reports
                // that coord lies inside.
                return tri.Is2DPointInTriangle(this.coord, this.triangulation.TriangulablePointSet);
            }
        }
    }
}
