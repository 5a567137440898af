/*
 * Provides selection and sampling over arrays. The selection methods pass ArrayCustom a shared,
 * stateless comparer that orders elements by F# generic less-than, so no caller predicate is
 * needed. randomSample and WeightedSample return the input array itself when n reaches its length.
 * Otherwise they build a type function holding the random source, specialize it to the element
 * type, and run its closure with the whole array as candidates, an empty accumulator and n still
 * to choose. That closure partitions the candidates round after round, narrowing or banking the
 * picked part, until exactly the wanted number has been gathered.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PointsLib
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ArrayStandard
    {
        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static a[] firstNElements<a>(int n, a[] sequence)
        {
            // FirstNOrdering is one static instance per element type, created when
            // FirstNComparer<a> is first used and shared by every call.
            return ArrayCustom.leastNElements(FirstNComparer<a>.FirstNOrdering, n, sequence);
        }

        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static a nthElement<a>(int n, a[] sequence)
        {
            return ArrayCustom.nthElement(NthComparer<a>.NthOrdering, n, sequence);
        }

        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static a[] fractionileFilter<a>(double fraction, a[] sequence)
        {
            // Same truncating count as the custom variant: 7 elements at fraction 0.5 give 3.5, so
            // the 3 least elements are requested.
            return ArrayCustom.leastNElements(FractionileFilterComparer<a>.FractionileFilterOrdering, (int)(ArrayModule.Length(sequence) * fraction), sequence);
        }

        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static a[] keepMiddle<a>(double fraction, a[] sequence)
        {
            return ArrayCustom.keepMiddle(KeepMiddleComparer<a>.KeepMiddleOrdering, fraction, sequence);
        }

        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static a fractionile<a>(double fraction, a[] sequence)
        {
            return ArrayCustom.fractionile(FractionileComparer<a>.FractionileOrdering, fraction, sequence);
        }

        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static b[] randomSample<a, b>(a ran, int n, b[] array)
        {
            // When n is equal to or above the length, the very same array reference comes back,
            // not a copy, so changes to the result change the input.
            if (n >= ArrayModule.Length(array))
            {
                return array;
            }
            else
            {
                FSharpTypeFunc choose = new RandomSampleTypeFunc<a>(ran);
                // Specialize<b> builds the three-argument closure; the cast views it as a curried
                // function, and InvokeFast calls its optimized Invoke with the full array as
                // candidates, an empty accumulator and n.
                return FSharpFunc<b[], b[]>.InvokeFast((FSharpFunc<b[], FSharpFunc<b[], FSharpFunc<int, b[]>>>)choose.Specialize<b>(), array, Array.Empty<b>(), n);
            }
        }

        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static b[] WeightedSample<a, b>(FSharpFunc<a, FSharpFunc<int, int>> next, a ran, int n, b[] array)
        {
            // Same shortcut as randomSample: the caller's array comes back unchanged and next is
            // never called.
            if (n >= ArrayModule.Length(array))
            {
                return array;
            }
            else
            {
                FSharpTypeFunc choose = new WeightedSampleTypeFunc<a>(next, ran);
                // next and ran are captured in the type function, and the specialized closure
                // reads them back through its Sampler field.
                return FSharpFunc<b[], b[]>.InvokeFast((FSharpFunc<b[], FSharpFunc<b[], FSharpFunc<int, b[]>>>)choose.Specialize<b>(), array, Array.Empty<b>(), n);
            }
        }

        [Serializable]
        internal sealed class FirstNComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            [DebuggerNonUserCode]
            internal FirstNComparer() { }

            /// <summary>
            /// F# generic comparison, structural on tuples, records and arrays; with floats any
            /// comparison involving NaN is false. All five comparers in this class use this same
            /// test, so every selection here shares one ascending order.
            /// </summary>
            public override bool Invoke(a x, a y)
            {
                return LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(x, y);
            }

            internal static readonly FirstNComparer<a> FirstNOrdering = new FirstNComparer<a>();
        }

        [Serializable]
        internal sealed class NthComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            [DebuggerNonUserCode]
            internal NthComparer() { }

            public override bool Invoke(a x, a y)
            {
                return LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(x, y);
            }

            internal static readonly NthComparer<a> NthOrdering = new NthComparer<a>();
        }

        [Serializable]
        internal sealed class FractionileFilterComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            [DebuggerNonUserCode]
            internal FractionileFilterComparer() { }

            public override bool Invoke(a x, a y)
            {
                return LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(x, y);
            }

            internal static readonly FractionileFilterComparer<a> FractionileFilterOrdering = new FractionileFilterComparer<a>();
        }

        [Serializable]
        internal sealed class KeepMiddleComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            [DebuggerNonUserCode]
            internal KeepMiddleComparer() { }

            public override bool Invoke(a x, a y)
            {
                return LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(x, y);
            }

            internal static readonly KeepMiddleComparer<a> KeepMiddleOrdering = new KeepMiddleComparer<a>();
        }

        [Serializable]
        internal sealed class FractionileComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            [DebuggerNonUserCode]
            internal FractionileComparer() { }

            public override bool Invoke(a x, a y)
            {
                return LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(x, y);
            }

            internal static readonly FractionileComparer<a> FractionileOrdering = new FractionileComparer<a>();
        }

        [Serializable]
        internal sealed class RandomChoicePredicate<a, T1> : FSharpFunc<T1, bool>
        {
            public a ran;
            public T1[] possible;
            public int stillToChoose;

            [DebuggerNonUserCode]
            internal RandomChoicePredicate(a ran, T1[] possible, int stillToChoose)
            {
                this.ran = ran;
                this.possible = possible;
                this.stillToChoose = stillToChoose;
            }

            public override bool Invoke(T1 element)
            {
                throw new NotSupportedException("Dynamic invocation of Next is not supported");
            }
        }

        [Serializable]
        internal sealed class RandomSampleTypeFunc<a> : FSharpTypeFunc
        {
            /// <summary>
            /// The random source; RandomSampleClosure reads it through its Sampler reference each
            /// round rather than through its own copy.
            /// </summary>
            public a ran;

            [DebuggerNonUserCode]
            internal RandomSampleTypeFunc(a ran)
            {
                this.ran = ran;
            }

            [DebuggerNonUserCode]
            public override object Specialize<T0>()
            {
                // Passes this type function along so the closure can reach ran through Sampler.
                return new RandomSampleClosure<a, T0>(ran, this);
            }
        }

        [Serializable]
        internal sealed class RandomSampleClosure<a, T1> : OptimizedClosures.FSharpFunc<T1[], T1[], int, T1[]>
        {
            public a ran;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public RandomSampleTypeFunc<a> Sampler;

            [DebuggerNonUserCode]
            internal RandomSampleClosure(a ran, RandomSampleTypeFunc<a> sampler)
            {
                this.ran = ran;
                this.Sampler = sampler;
            }

            /// <summary>
            /// possible holds the remaining candidates, keepAccumulator the elements already
            /// settled, and stillToChoose how many more are needed. The loop replaces recursion,
            /// reassigning these three until a round picks exactly the number still needed.
            /// </summary>
            public override T1[] Invoke(T1[] possible, T1[] keepAccumulator, int stillToChoose)
            {
                while (true)
                {
                    // Partition puts elements the predicate accepts in Item1 and the rest in
                    // Item2, each in input order; a fresh predicate is built every round so it
                    // sees the current candidates and count.
                    var partitioned = ArrayModule.Partition(new RandomChoicePredicate<a, T1>(Sampler.ran, possible, stillToChoose), possible);
                    var removeFromPossible = partitioned.Item2;
                    var correct_Possible = partitioned.Item1;

                    // Exact hit: the settled elements followed by this round's picks form the
                    // result.
                    if (ArrayModule.Length(correct_Possible) == stillToChoose)
                    {
                        return ArrayModule.Concat(new[] { keepAccumulator, correct_Possible });
                    }
                    else if (ArrayModule.Length(correct_Possible) > stillToChoose)
                    {
                        // Too many were picked, so only they stay as candidates and the next round
                        // tries again for the same count on a smaller set.
                        possible = correct_Possible;
                    }
                    else
                    {
                        // Too few were picked, so they are banked, the count drops by how many
                        // were banked, and the search continues among the unpicked. If none were
                        // picked, count and candidates stay the same and the round simply repeats.
                        var newAccumulator = ArrayModule.Concat(new[] { keepAccumulator, correct_Possible });
                        stillToChoose = stillToChoose - ArrayModule.Length(correct_Possible);
                        keepAccumulator = newAccumulator;
                        possible = removeFromPossible;
                    }
                }
            }
        }

        [Serializable]
        internal sealed class WeightedChoicePredicate<a, T1> : FSharpFunc<T1, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<a, FSharpFunc<int, int>> next;
            public a ran;
            public T1[] possible;
            public int stillToChoose;

            [DebuggerNonUserCode]
            internal WeightedChoicePredicate(FSharpFunc<a, FSharpFunc<int, int>> next, a ran, T1[] possible, int stillToChoose)
            {
                this.next = next;
                this.ran = ran;
                this.possible = possible;
                this.stillToChoose = stillToChoose;
            }

            public override bool Invoke(T1 element)
            {
                // One draw from next per element: the element is picked when next, applied to ran
                // and the candidate count, returns less than stillToChoose. With 10 candidates and
                // 3 still wanted, draws of 0, 1 or 2 pick the element.
                return (FSharpFunc<a, int>.InvokeFast(next, ran, possible.Length) < stillToChoose);
            }
        }

        [Serializable]
        internal sealed class WeightedSampleTypeFunc<a> : FSharpTypeFunc
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<a, FSharpFunc<int, int>> next;
            public a ran;

            [DebuggerNonUserCode]
            internal WeightedSampleTypeFunc(FSharpFunc<a, FSharpFunc<int, int>> next, a ran)
            {
                this.next = next;
                this.ran = ran;
            }

            [DebuggerNonUserCode]
            public override object Specialize<T0>()
            {
                return new WeightedSampleClosure<a, T0>(next, ran, this);
            }
        }

        [Serializable]
        internal sealed class WeightedSampleClosure<a, T1> : OptimizedClosures.FSharpFunc<T1[], T1[], int, T1[]>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<a, FSharpFunc<int, int>> next;
            public a ran;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public WeightedSampleTypeFunc<a> Sampler;

            [DebuggerNonUserCode]
            internal WeightedSampleClosure(FSharpFunc<a, FSharpFunc<int, int>> next, a ran, WeightedSampleTypeFunc<a> sampler)
            {
                this.next = next;
                this.ran = ran;
                this.Sampler = sampler;
            }

            /// <summary>
            /// Same loop as RandomSampleClosure.Invoke. Traced with 10 candidates and n = 3: a
            /// round picking 5 narrows the candidates to those 5; a round then picking 1 banks it
            /// and leaves 2 wanted among the other 4; a round picking 2 returns the banked element
            /// followed by those 2. With n = 0, a round where no draw is below 0 picks nothing and
            /// returns the empty accumulator at once.
            /// </summary>
            public override T1[] Invoke(T1[] possible, T1[] keepAccumulator, int stillToChoose)
            {
                while (true)
                {
                    // next and ran are read from Sampler, which Specialize built with the same
                    // values as this closure's own fields; next is called once per remaining
                    // candidate each round.
                    var partitioned = ArrayModule.Partition(new WeightedChoicePredicate<a, T1>(Sampler.next, Sampler.ran, possible, stillToChoose), possible);
                    var removeFromPossible = partitioned.Item2;
                    var correct_Possible = partitioned.Item1;

                    if (ArrayModule.Length(correct_Possible) == stillToChoose)
                    {
                        return ArrayModule.Concat(new[] { keepAccumulator, correct_Possible });
                    }
                    else if (ArrayModule.Length(correct_Possible) > stillToChoose)
                    {
                        possible = correct_Possible;
                    }
                    else
                    {
                        var newAccumulator = ArrayModule.Concat(new[] { keepAccumulator, correct_Possible });
                        stillToChoose = stillToChoose - ArrayModule.Length(correct_Possible);
                        keepAccumulator = newAccumulator;
                        possible = removeFromPossible;
                    }
                }
            }
        }
    }
}
