/*
 * Holds a set of integer voxel coordinates and offers single-step moves around a cell. Move turns
 * a Direction8 into a one-unit step along a single axis. Neighbours lists the coordinates around a
 * cell whether or not they are in the set. This differs from Voxel.Neighbours, which keeps only
 * cells that the set contains.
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
    public class VoxelSet
    {
        internal double scale;

        /// <summary>
        /// Occupied cells as (x, y, z) triples; Voxel.Neighbours tests membership against this set.
        /// </summary>
        internal HashSet<Tuple<int, int, int>> set;

        [CompilationArgumentCounts(new int[] { 1, 3 })]
        public static Tuple<int, int, int> Move(Direction8 direction, int x, int y, int z)
        {
            // Switches on the tag: Up and Down move along z, Left and Right along x, and Forward
            // and Backward along y. For example, Left from (2, 3, 4) gives (1, 3, 4).
            switch (direction.Tag)
            {
                case 0:
                    return new Tuple<int, int, int>(x, y, z + 1);
                case 1:
                    return new Tuple<int, int, int>(x, y, z - 1);
                case 2:
                    return new Tuple<int, int, int>(x - 1, y, z);
                case 3:
                    return new Tuple<int, int, int>(x + 1, y, z);
                case 4:
                    return new Tuple<int, int, int>(x, y + 1, z);
                // Tag 5, Backward, lands here along with any other tag, and steps to y - 1.
                default:
                    return new Tuple<int, int, int>(x, y - 1, z);
            }
        }

        /// <summary>
        /// Returns a lazy sequence of the cells around (a, b, c), one for each offset that prod3
        /// yields over -1..1 on every axis, with the zero offset dropped. No check is made against
        /// the set, so the results can include cells that are not occupied.
        /// </summary>
        public IEnumerable<Tuple<int, int, int>> Neighbours(int a, int b, int c)
        {
            System.Func<Tuple<int, int, int>, FSharpOption<Tuple<int, int, int>>> offsetToNeighbour =
              delegate (Tuple<int, int, int> offset)
               {
                   int dx = offset.Item1;
                   int dy = offset.Item2;
                   int dz = offset.Item3;
                   Tuple<int, int, int> neighbour = new Tuple<int, int, int>(a + dx, b + dy, c + dz);
                   // Skipping the zero offset keeps the cell itself out of its own neighbour list.
                   bool notCentre = (dx != 0 || dy != 0) || dz != 0;
                   if (notCentre)
                   {
                       return new FSharpOption<Tuple<int, int, int>>(neighbour);
                   }
                   return null;
               };
            // Map turns each offset into an option, and Choose with the identity function keeps
            // only the Some values, so each nonzero offset yields exactly one coordinate.
            return SeqModule.Choose<FSharpOption<Tuple<int, int, int>>, Tuple<int, int, int>>(FuncConvert.FromFunc<FSharpOption<Tuple<int, int, int>>, FSharpOption<Tuple<int, int, int>>>((option) => option), SeqModule.Map<Tuple<int, int, int>, FSharpOption<Tuple<int, int, int>>>(FuncConvert.FromFunc<Tuple<int, int, int>, FSharpOption<Tuple<int, int, int>>>(offsetToNeighbour), MathsLib.Cartesian.prod3<int, int, int>(Operators.CreateSequence<int>(Operators.OperatorIntrinsics.RangeInt32(-1, 1, 1)).ToList<int>(), Operators.CreateSequence<int>(Operators.OperatorIntrinsics.RangeInt32(-1, 1, 1)).ToList<int>(), Operators.CreateSequence<int>(Operators.OperatorIntrinsics.RangeInt32(-1, 1, 1)).ToList<int>())));
        }

    }
}
