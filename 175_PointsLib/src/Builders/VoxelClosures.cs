/*
 * Function objects for neighbour lookups on a voxel grid. VoxelOffsetLookup shifts an integer cell
 * by a fixed offset and yields the shifted cell only if a VoxelSet holds it. TranslateVoxel moves
 * a voxel by a given step only when its set allows it. Both return None, encoded as null, when the
 * move is not possible, and the two identity functions pass such options through unchanged.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PointsLib;

namespace Builders
{
    internal static class VoxelClosures
    {
        [Serializable]
        internal sealed class VoxelOffsetLookup : FSharpFunc<Tuple<int, int, int>, FSharpOption<Tuple<int, int, int>>>
        {
            /// <summary>
            /// All four fields must be set before Invoke, and the same offset is applied to every
            /// cell passed in.
            /// </summary>
            public VoxelSet @this;

            public int offsetX;

            public int offsetY;

            public int offsetZ;

            public override FSharpOption<Tuple<int, int, int>> Invoke(Tuple<int, int, int> cell)
            {
                int cellX = cell.Item1;
                int cellY = cell.Item2;
                int cellZ = cell.Item3;
                // Example: offset (1, 0, -1) and cell (2, 3, 4) test (3, 3, 3); if the set holds
                // that cell, the same shifted cell is returned.
                if (this.@this.set.Contains(new Tuple<int, int, int>(offsetX + cellX, offsetY + cellY, offsetZ + cellZ)))
                {
                    return FSharpOption<Tuple<int, int, int>>.Some(new Tuple<int, int, int>(offsetX + cellX, offsetY + cellY, offsetZ + cellZ));
                }

                // Null is how an F# option encodes None, so callers see no match rather than an
                // error.
                return null;
            }
        }

        [Serializable]
        internal sealed class OptionTupleIdentity : FSharpFunc<FSharpOption<Tuple<int, int, int>>, FSharpOption<Tuple<int, int, int>>>
        {
            internal static readonly VoxelClosures.OptionTupleIdentity Instance = new VoxelClosures.OptionTupleIdentity();

            [System.Diagnostics.DebuggerNonUserCode]
            internal OptionTupleIdentity()
            {
            }

            public override FSharpOption<Tuple<int, int, int>> Invoke(FSharpOption<Tuple<int, int, int>> x)
            {
                return x;
            }
        }

        [Serializable]
        internal sealed class TranslateVoxel : OptimizedClosures.FSharpFunc<int, int, int, FSharpOption<Voxel>>
        {
            public Voxel @this;

            public override FSharpOption<Voxel> Invoke(int x, int y, int z)
            {
                // CanTranslate on the voxel's own set decides. When it allows the move, the new
                // voxel stays in the same set with each coordinate shifted; for example, voxel (1,
                // 2, 3) moved by (0, 1, 0) becomes (1, 3, 3).
                if (@this.set.CanTranslate(@this, x, y, z))
                    return FSharpOption<Voxel>.Some(new Voxel(this.@this.set, this.@this.x + x, this.@this.y + y, this.@this.z + z));

                return null;
            }
        }

        [Serializable]
        internal sealed class OptionVoxelIdentity : FSharpFunc<FSharpOption<Voxel>, FSharpOption<Voxel>>
        {
            internal static readonly VoxelClosures.OptionVoxelIdentity Instance = new VoxelClosures.OptionVoxelIdentity();

            [System.Diagnostics.DebuggerNonUserCode]
            internal OptionVoxelIdentity()
            {
            }

            public override FSharpOption<Voxel> Invoke(FSharpOption<Voxel> x)
            {
                // Leaves both None and Some values exactly as given.
                return x;
            }
        }
    }
}
