/*
 * Tests whether a 2D point lies inside a 3D triangle by projecting the triangle into the plane and
 * running a 2D containment test.
 */
using System;
using MathsLib;
using PointsLib.Expressions;
using PointsLib.PlanarGeometry;
using Microsoft.FSharp.Core;
using System.Diagnostics.CodeAnalysis;
using PointsLib.Triangulations;
using PointsLib;
using PointsLib.Volumes;
using Builders;

namespace PointsLib
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    internal class Triangle3D : ITriangle
    {
        internal Triangle triangle;

        /// <summary>
        /// Wraps the projection in a ProjectionMapper for Triangles.projectTo2D, so the same point
        /// can test differently under another projection.
        /// </summary>
        internal bool Is2DPointInTriangle(I2DCoordinate point, IProjection<I2DCoordinate, I3DCoordinate> projection)
        {
            var projTriangle = Triangles.projectTo2D<I2DCoordinate>(new ProjectionMappers.ProjectionMapper(projection), triangle);
            return Triangles2D.contains(projTriangle, point);
        }
    }
}
