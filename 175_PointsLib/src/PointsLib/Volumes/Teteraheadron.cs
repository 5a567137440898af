/*
 * Computes a tetrahedron's volume as the absolute scalar triple product of three edge vectors,
 * divided by 6.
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

namespace PointsLib.Volumes
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class Teteraheadron
    {
        internal I3DCoordinate vertex4, vertex3, vertex2, vertex1;
        /// <summary>
        /// The edge vectors come from VolumeFunctions.DifferenceFromVertex4 for vertices 2, 3 and
        /// 1. For example, vectors (1,0,0), (0,1,0) and (0,0,1) give the cross product (0,0,1), a
        /// dot product of 1 and a volume of 1/6. Math.Abs drops orientation, and coplanar vertices
        /// give 0.
        /// </summary>
        public double Volume
        {
            get
            {
                var vector12 = VolumeFunctions.DifferenceFromVertex4(this, vertex2);
                var vector13 = VolumeFunctions.DifferenceFromVertex4(this, vertex3);
                var vector14 = VolumeFunctions.DifferenceFromVertex4(this, vertex1);
                var vector21 = vector12.Cross(vector13);
                double magnitude = Math.Abs(vector14.Dot(vector21) / 6d);
                return magnitude;
            }
        }
    }
}
