/*
 * Gives a prism's volume as the area of its base triangle times the length of verticalEdge.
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

namespace PointsLib.Volumes
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class TriangularPrism
    {
        internal Vector3d verticalEdge;

        internal ITriangle triBase;

        public double Volume
        {
            get
            {
                // For example, a base area of 2 and a verticalEdge of (0,0,3) give 2 * 3 = 6.
                return triBase.Area * verticalEdge.Magnitude;
            }
        }
    }
}
