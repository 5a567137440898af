/*
 * Closures over vectors for a tree. Several read the value stored for a vector in the tree's dic,
 * two give a vector's squared length, and several give the absolute value of one component of a
 * captured vector. The lookup closures have no constructor, so their @this field is assigned by
 * whoever creates them, before Invoke is called. The two squared-length closures hold no state and
 * each exposes one shared Instance.
 */
using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;
using static Builders.KdTreeFunctions;
namespace Builders
{
    internal static partial class KdTreeFunctions
    {
        /// <summary>
        /// Maps a vector back to the value stored for it through the tree's dic, so the vector
        /// passed in has to be a key that was inserted earlier.
        /// </summary>
        [Serializable]
        internal sealed class DictionaryLookup<T> : Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, T>
        {
            /// <summary>
            /// Set by the creator after construction; if it is left null, Invoke fails when it
            /// dereferences it.
            /// </summary>
            public PointsLib.DataStructures.KDTree<T> @this;
            public override T Invoke(MathsLib.VectorNd v)
            {
                return this.@this.dic[v];
            }
        }
        /// <summary>
        /// Squared Euclidean length read from the vector's SqMagnitude, e.g. (3,4) gives 25; no
        /// square root is taken.
        /// </summary>
        [Serializable]
        internal sealed class SquaredMagnitude : Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, double>
        {
            [DebuggerNonUserCode]
            internal SquaredMagnitude() { }
            public override double Invoke(MathsLib.VectorNd vector)
            {
                return vector.SqMagnitude;
            }
            /// <summary>
            /// The closure holds no state, so this one object serves every caller.
            /// </summary>
            internal static readonly KdTreeFunctions.SquaredMagnitude Instance = new KdTreeFunctions.SquaredMagnitude();
        }
        [Serializable]
        internal sealed class ValueLookup<T> : Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, T>
        {
            public PointsLib.DataStructures.KDTree<T> @this;
            public override T Invoke(MathsLib.VectorNd v)
            {
                return this.@this.dic[v];
            }
        }
        /// <summary>
        /// Gives the magnitude of component i of the captured vector, e.g. vec (-2,5) with i 0
        /// gives 2. i must be a valid index of vec.
        /// </summary>
        [Serializable]
        internal sealed class AbsoluteComponent : Microsoft.FSharp.Core.FSharpFunc<int, double>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MathsLib.VectorNd vec;
            [DebuggerNonUserCode]
            internal AbsoluteComponent(MathsLib.VectorNd vec)
            {
                this.vec = vec;
            }
            public override double Invoke(int i)
            {
                return Math.Abs(vec[i]);
            }
        }
        [Serializable]
        internal sealed class TreeValueLookup<T> : Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, T>
        {
            public PointsLib.DataStructures.KDTree<T> @this;
            public override T Invoke(MathsLib.VectorNd fsv)
            {
                return this.@this.dic[fsv];
            }
        }
        /// <summary>
        /// Gives |vector[i]|, e.g. (0,-7) with i 1 gives 7.
        /// </summary>
        [Serializable]
        internal sealed class AbsoluteComponentOf : Microsoft.FSharp.Core.FSharpFunc<int, double>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MathsLib.VectorNd vector;
            [DebuggerNonUserCode]
            internal AbsoluteComponentOf(MathsLib.VectorNd vector)
            {
                this.vector = vector;
            }
            public override double Invoke(int i)
            {
                return Math.Abs(vector[i]);
            }
        }
        [Serializable]
        internal sealed class NodeValueLookup<T> : Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, T>
        {
            public PointsLib.DataStructures.KDTree<T> @this;
            public override T Invoke(MathsLib.VectorNd fsv)
            {
                return this.@this.dic[fsv];
            }
        }
        /// <summary>
        /// Vector dotted with itself, which is the same squared length that SquaredMagnitude reads
        /// from SqMagnitude, e.g. (1,2,2) gives 9.
        /// </summary>
        [Serializable]
        internal sealed class SquaredDot : Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, double>
        {
            [DebuggerNonUserCode]
            internal SquaredDot() { }
            public override double Invoke(MathsLib.VectorNd vector)
            {
                return vector.Dot(vector);
            }
            /// <summary>
            /// The closure holds no state, so one shared object serves every caller.
            /// </summary>
            internal static readonly KdTreeFunctions.SquaredDot Instance = new KdTreeFunctions.SquaredDot();
        }
        [Serializable]
        internal sealed class PointValueLookup<T> : Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, T>
        {
            public PointsLib.DataStructures.KDTree<T> @this;
            public override T Invoke(MathsLib.VectorNd fsv)
            {
                return this.@this.dic[fsv];
            }
        }
        /// <summary>
        /// Gives |vector[i]| for the captured vector; i must index an existing component.
        /// </summary>
        [Serializable]
        internal sealed class AbsoluteAxis : Microsoft.FSharp.Core.FSharpFunc<int, double>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MathsLib.VectorNd vector;
            [DebuggerNonUserCode]
            internal AbsoluteAxis(MathsLib.VectorNd vector)
            {
                this.vector = vector;
            }
            public override double Invoke(int i)
            {
                return Math.Abs(vector[i]);
            }
        }
        [Serializable]
        internal sealed class DictionaryValueLookup<T> : Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, T>
        {
            public PointsLib.DataStructures.KDTree<T> @this;
            public override T Invoke(MathsLib.VectorNd v)
            {
                return this.@this.dic[v];
            }
        }
        /// <summary>
        /// Gives |vector[i]| for the captured vector, e.g. (4,-1) with i 1 gives 1.
        /// </summary>
        [Serializable]
        internal sealed class AbsoluteOffset : Microsoft.FSharp.Core.FSharpFunc<int, double>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MathsLib.VectorNd vector;
            [DebuggerNonUserCode]
            internal AbsoluteOffset(MathsLib.VectorNd vector)
            {
                this.vector = vector;
            }
            public override double Invoke(int i)
            {
                return Math.Abs(vector[i]);
            }
        }
    }
}
