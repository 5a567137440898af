/*
 * A voxel stores its integer coordinates and the VoxelSet it belongs to. Neighbours tries every
 * offset of -1, 0 or 1 on each axis around the voxel and keeps only the cells found in the set's
 * coordinate hash set, building a fresh Voxel that shares the same set for each.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class Voxel
    {
        internal VoxelSet set;
        internal int x;
        internal int y;
        internal int z;

        public FSharpList<Voxel> Neighbours()
        {
            Func<int, int, int, FSharpOption<Voxel>> func = (a, b, c) =>
                 {
                     Tuple<int, int, int> tuple = new Tuple<int, int, int> (x + a, y + b, z + c);
                     // The zero offset is excluded, so a voxel is never listed as its own
                     // neighbour.
                     bool notCentre = (a != 0 || b != 0) || c != 0;
                     if (notCentre && set.set.Contains(tuple))
                     {
                         // The new Voxel shares this voxel's set, so calling Neighbours on it
                         // searches the same cells.
                         return FSharpOption<Voxel>.Some(new Voxel(set, tuple.Item1, tuple.Item2, tuple.Item3));
                     }
                     // A null option stands for None, which the Choose below drops from the
                     // result.
                     return null;
                 };
            // Each RangeInt32(-1, 1, 1) gives -1, 0 and 1, and prod3 combines the three lists into
            // offset triples.
            IEnumerable<Tuple<int, int, int>> offsets = MathsLib.Cartesian.prod3<int, int, int>(Operators.CreateSequence<int>(Operators.OperatorIntrinsics.RangeInt32(-1, 1, 1)).ToList<int>(), Operators.CreateSequence<int>(Operators.OperatorIntrinsics.RangeInt32(-1, 1, 1)).ToList<int>(), Operators.CreateSequence<int>(Operators.OperatorIntrinsics.RangeInt32(-1, 1, 1)).ToList<int>());
            return ListModule.Choose<FSharpOption<Voxel>, Voxel>(FuncConvert.FromFunc<FSharpOption<Voxel>, FSharpOption<Voxel>>((option) => option), ListModule.OfSeq<FSharpOption<Voxel>>(offsets.Select(offset => func(offset.Item1, offset.Item2, offset.Item3))));
        }
    }
}
