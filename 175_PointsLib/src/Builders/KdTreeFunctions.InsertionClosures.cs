/*
 * Holds two closures used while building the tree. One fills a dictionary with items keyed by
 * their embedded vector, skipping vectors already present, and the other wraps an integer into the
 * range of the dimension count.
 */
using Microsoft.FSharp.Core;
using MathsLib;
using PointsLib;
using PointsLib.DataStructures;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static Builders.KdTreeFunctions;
namespace Builders
{
    internal static partial class KdTreeFunctions
    {
        /// <summary>
        /// Adds an item under its embedding only if that vector is not already a key. For duplicate
        /// vectors the first item inserted is kept and later ones are dropped without error.
        /// </summary>
        [Serializable]
        internal sealed class DictionaryInserter<T> : Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.Unit>
        {
            public Microsoft.FSharp.Core.FSharpFunc<T, MathsLib.VectorNd> embedding;
            public Dictionary<VectorNd, T> Lookup;
            [DebuggerNonUserCode]
            internal DictionaryInserter(Microsoft.FSharp.Core.FSharpFunc<T, MathsLib.VectorNd> embedding, Dictionary<VectorNd, T> dic)
            {
                this.embedding = embedding;
                this.Lookup = dic;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(T b)
            {
                // The embedding is invoked once for the check and again for the add.
                if (Lookup.ContainsKey(embedding.Invoke(b)))
                {

                }
                else
                {
                    Lookup.Add(embedding.Invoke(b), b);
                    return null;
                }
                return null;
            }
        }
        [Serializable]
        internal sealed class DimensionModulo : Microsoft.FSharp.Core.FSharpFunc<int, int>
        {
            public int dimension;
            [DebuggerNonUserCode]
            internal DimensionModulo(int dimension)
            {
                this.dimension = dimension;
            }
            /// <summary>
            /// Cycles a depth through the axes, e.g. dimension 3 maps 4 to 1. A dimension of zero
            /// throws, and a negative n gives a negative remainder.
            /// </summary>
            public override int Invoke(int n)
            {
                return n % dimension;
            }
        }
    }
}
