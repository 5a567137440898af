/*
 * Delaunay-triangulates the keys of barePoints in the plane and lifts each resulting 2D triangle
 * back into 3D through the projection. Nothing is cached, so every read of Triangles reruns
 * DelauneyGrapher.triangulate.
 */
using System;
using System.Linq;
using MathsLib;
using PointsLib.Expressions;
using System.Collections.Generic;
using PointsLib.PlanarGeometry;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Diagnostics.CodeAnalysis;
using PointsLib.Triangulations;
using PointsLib;
using System.Collections;
using PointsLib.Volumes;
using Builders;

namespace PointsLib.Triangulations
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    internal class DelauneyTriangulation : ITriangulation<ITriangle>
    {
        /// <summary>
        /// This projection is reported as TriangulablePointSet and also builds the converter that
        /// lifts 2D points into space.
        /// </summary>
        internal IProjection<I2DCoordinate, I3DCoordinate> projection;
        /// <summary>
        /// Only the keys of this map are passed to the triangulator.
        /// </summary>
        internal IDictionary<Bare2DPoint, I2DCoordinate> barePoints;

        IProjection<I2DCoordinate, I3DCoordinate> ITriangulation<ITriangle>.TriangulablePointSet
        {
            get
            {
                return projection;
            }
        }

        IEnumerable<ITriangle> ITriangulation<ITriangle>.Triangles
        {
            get
            {
                PassFail<FSharpSet<Triangle2DRecord>, FSharpList<TwoDEdge>> triangulationResult;
                // The keys are copied into an F# list in the dictionary's enumeration order.
                triangulationResult = DelauneyGrapher.triangulate(SeqModule.ToList<Bare2DPoint>(barePoints.Keys));
                // A Fail result becomes an InvalidOperationException, and the edge list it carries
                // is not put into the message.
                if (!(triangulationResult is PassFail<FSharpSet<Triangle2DRecord>, FSharpList<TwoDEdge>>.Fail))
                {
                    var passResult = (PassFail<FSharpSet<Triangle2DRecord>, FSharpList<TwoDEdge>>.Pass)triangulationResult;

                    FSharpFunc<Bare2DPoint, I3DCoordinate> liftBarePoint;
                    FSharpFunc<I2DCoordinate, I3DCoordinate> toSpace = new PlanarGeometryHelpers.ProjectedPointConverter(projection);
                    liftBarePoint = new PlanarGeometryHelpers.BarePointLifter(this, toSpace);

                    // F#'s Seq.map is lazy, so lifting runs, and any lifting error surfaces, only
                    // when the caller enumerates the triangles.
                    return SeqModule.Map<Triangle2DRecord, ITriangle>(new PlanarGeometryHelpers.TriangleLifter(liftBarePoint), passResult.item);
                }
                else throw new System.InvalidOperationException("DelauneyTriangulation has failed due to a repeated edge ");
            }
        }
    }
}
