/*
 * Finds the triangle of a triangulation that contains a given 2D coordinate.
 */
using System;
using MathsLib;
using PointsLib.Expressions;
using PointsLib.PlanarGeometry;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Diagnostics.CodeAnalysis;
using PointsLib.Triangulations;
using PointsLib;
using PointsLib.Volumes;
using Builders;

namespace PointsLib.Triangulations
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class TriangulationExtensions
    {
        /// <summary>
        /// Returns the first triangle the predicate accepts, in the order the sequence yields them.
        /// F#'s Seq.find throws KeyNotFoundException when none matches. Each call reads
        /// triangulation.Triangles afresh, and for DelauneyTriangulation that reruns the
        /// triangulation.
        /// </summary>
        public static T FindTriangleContaining<T>(ITriangulation<T> triangulation, I2DCoordinate coord) where T:ITriangle
        {
            return SeqModule.Find<T>(new PlanarGeometryHelpers.PointInTrianglePredicate<T>(triangulation, coord), triangulation.Triangles);
        }
    }
}
