/*
 * Closures used to pick split points and measure distance. One turns a 3D coordinate into a
 * vector, and one decides at random whether to keep a candidate. One compares two vectors on a
 * single axis, and a factory builds per-axis closures that return a sampled median through
 * MedianOfSample. Another closure measures distance from a fixed point by applying a supplied
 * length function to the difference. RandomSelect and MedianOfSample drive the selector and the
 * comparer.
 */
using Microsoft.FSharp.Core;
using MathsLib;
using MathsLib.DataStructures;
using PointsLib;
using PointsLib.DataStructures;
using System;
using System.Diagnostics;
using static Builders.KdTreeFunctions;
namespace Builders
{
    internal static partial class KdTreeFunctions
    {
        /// <summary>
        /// Lays out X, Y, Z in that order as a three-component vector, so axis 0 is X, axis 1 is Y
        /// and axis 2 is Z.
        /// </summary>
        [Serializable]
        internal sealed class CoordinateEmbedding<T> : Microsoft.FSharp.Core.FSharpFunc<T, MathsLib.VectorNd> where T : PointsLib.I3DCoordinate
        {
            [DebuggerNonUserCode]
            internal CoordinateEmbedding() { }
            public override VectorNd Invoke(T point)
            {
                double[] arrayOfDoubles = {point.X,point.Y,point.Z};
                return new VectorNd(arrayOfDoubles);
            }
            internal static readonly KdTreeFunctions.CoordinateEmbedding<T> Instance = new KdTreeFunctions.CoordinateEmbedding<T>();
        }
        /// <summary>
        /// Ignores the element itself. Each call makes a fresh draw bounded by the candidate count
        /// and keeps the element when the draw is below stillToChoose, e.g. with 10 candidates and
        /// 3 still to choose, draws 0, 1 and 2 keep it.
        /// </summary>
        [Serializable]
        internal sealed class RandomSelector<T> : Microsoft.FSharp.Core.FSharpFunc<T, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MailBoxRandom random;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public T[] possible;
            /// <summary>
            /// Serves as the keep threshold, so larger values keep more elements per round.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int stillToChoose;
            [DebuggerNonUserCode]
            internal RandomSelector(MailBoxRandom random, T[] possible, int stillToChoose)
            {
                this.random = random;
                this.possible = possible;
                this.stillToChoose = stillToChoose;
            }
            public override bool Invoke(T element)
            {
                return random.Next(possible.Length) < stillToChoose;
            }
        }
        /// <summary>
        /// A two-argument comparer on one axis. It is strict, so equal components compare false in
        /// both directions, and MedianOfThree's negated tests treat that as a tie.
        /// </summary>
        [Serializable]
        internal sealed class AxisLessThan : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<MathsLib.VectorNd, MathsLib.VectorNd, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int Axis;
            [DebuggerNonUserCode]
            internal AxisLessThan(int axis)
            {
                this.Axis = axis;
            }
            public override bool Invoke(MathsLib.VectorNd a, MathsLib.VectorNd b)
            {
                // Compares the two vectors on the component given by the axis.
                return a[Axis] < b[Axis];
            }
        }
        /// <summary>
        /// Returns the sampled median along Axis of the given array by way of MedianOfSample; an
        /// empty array throws there.
        /// </summary>
        [Serializable]
        internal sealed class NearestFromArray : Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd[], MathsLib.VectorNd>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int Axis;
            [DebuggerNonUserCode]
            internal NearestFromArray(int axis)
            {
                this.Axis = axis;
            }
            public override VectorNd Invoke(MathsLib.VectorNd[] vectors)
            {
                return KdTreeFunctions.MedianOfSample(this.Axis, vectors);
            }
        }
        /// <summary>
        /// A curried factory: given an axis it returns a new array-to-median closure for that axis,
        /// so the axis is fixed first and the points are supplied later.
        /// </summary>
        [Serializable]
        internal sealed class NearestFactory : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd[], MathsLib.VectorNd>>
        {
            [DebuggerNonUserCode]
            internal NearestFactory() { }
            public override Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd[], MathsLib.VectorNd> Invoke(int axis)
            {
                return new KdTreeFunctions.NearestFromArray(axis);
            }
            internal static readonly KdTreeFunctions.NearestFactory Instance = new KdTreeFunctions.NearestFactory();
        }
        /// <summary>
        /// Applies squareDistance to point minus otherpoint. With a squared-length function such as
        /// SquaredMagnitude, point (1,1) and otherpoint (4,5) give 25.
        /// </summary>
        [Serializable]
        internal sealed class DistanceToPoint : Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, double>
        {
            public Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, double> squareDistance;
            public MathsLib.VectorNd point;
            [DebuggerNonUserCode]
            internal DistanceToPoint(Microsoft.FSharp.Core.FSharpFunc<MathsLib.VectorNd, double> squareDistance, MathsLib.VectorNd point)
            {
                this.squareDistance = squareDistance;
                this.point = point;
            }
            public override double Invoke(MathsLib.VectorNd otherpoint)
            {
                return this.squareDistance.Invoke(this.point - otherpoint);
            }
        }
    }
}
