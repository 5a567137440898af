/*
 * Turns a set of 2D triangle records into a successful triangulation result. TriangleSetMapper
 * wraps the set in a Pass whose value is the records viewed as I2DTriangle through
 * TriangleRecordConverter.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PointsLib.Expressions;
using MathSet = Microsoft.FSharp.Collections.FSharpSet<PointsLib.Triangle2DRecord>;

namespace PointsLib.Triangulations
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Triangulation2D
    {
        [Serializable]
        internal sealed class TriangleRecordConverter : FSharpFunc<Triangle2DRecord, I2DTriangle>
        {
            internal static readonly Triangulation2D.TriangleRecordConverter Instance = new Triangulation2D.TriangleRecordConverter();

            [System.Diagnostics.DebuggerNonUserCode]
            internal TriangleRecordConverter()
            {
            }

            public override I2DTriangle Invoke(Triangle2DRecord tri)
            {
                // Triangle2DRecord is usable as I2DTriangle, so the record itself is returned and
                // nothing new is built.
                return tri;
            }
        }

        [Serializable]
        internal sealed class TriangleSetMapper : FSharpFunc<MathSet, PassFail<IEnumerable<I2DTriangle>, FSharpList<TwoDEdge>>>
        {
            internal static readonly Triangulation2D.TriangleSetMapper Instance = new Triangulation2D.TriangleSetMapper();

            [System.Diagnostics.DebuggerNonUserCode]
            internal TriangleSetMapper()
            {
            }

            public override PassFail<IEnumerable<I2DTriangle>, FSharpList<TwoDEdge>> Invoke(MathSet records)
            {
                // SeqModule.Map is lazy, so each record is converted only when the sequence is
                // enumerated. An empty set still gives a Pass holding an empty sequence, and this
                // path never builds the failure case with its edge list.
                return PassFail<IEnumerable<I2DTriangle>, FSharpList<TwoDEdge>>.NewPass(SeqModule.Map<Triangle2DRecord, I2DTriangle>(Triangulation2D.TriangleRecordConverter.Instance, records));
            }
        }
    }
}
