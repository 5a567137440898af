/*
 * Exposes order-statistic helpers with F# generic less-than comparison and draws random subsets of
 * a sequence. Both samplers copy the input to an array, return all of it when n is at least its
 * length, and otherwise hand a draw function to Choose, which repeatedly partitions the remaining
 * candidates until exactly n are kept.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PointsLib
{
    public static class SeqStandard
    {
        /// <summary>
        /// Curried comparer built on F# generic comparison, so any type that structural comparison
        /// accepts can be ranked.
        /// </summary>
        private static FSharpFunc<a, FSharpFunc<a, bool>> LessThan<a>() =>
            FSharpFunc<a, FSharpFunc<a, bool>>.FromConverter(x =>
                FSharpFunc<a, bool>.FromConverter(y => LanguagePrimitives.HashCompare.GenericLessThanIntrinsic(x, y)));

        public static a nthElement<a>(int n, IEnumerable<a> sequence) => ArrayCustom.nthElement<a>(LessThan<a>(), n, SeqModule.ToArray(sequence));

        public static IEnumerable<a> fractionileFilter<a>(double n, IEnumerable<a> sequence) => SeqCustom.fractionileFilter<a>(LessThan<a>(), n, sequence);

        public static a fractionile<a>(double fraction, IEnumerable<a> sequence) => ArrayCustom.fractionile<a>(LessThan<a>(), fraction, SeqModule.ToArray(sequence));

        public static IEnumerable<T1> randomSample<a, T1>(a ran, int n, IEnumerable<T1> inSeq)
        {
            T1[] array = SeqModule.ToArray(inSeq);
            if (n >= array.Length)
            {
                return ArrayModule.ToSeq(array);
            }
            // The ran parameter is generic, so only a System.Random instance works here; anything
            // else throws on the first draw.
            Func<int, int> next = possibleLength => ran is Random random
                ? random.Next(possibleLength)
                : throw new NotSupportedException("Dynamic invocation of Next is not supported");
            return ArrayModule.ToSeq(Choose(next, array, Array.Empty<T1>(), n));
        }

        public static IEnumerable<T1> WeightedRandomSample<a, T1>(FSharpFunc<a, FSharpFunc<int, int>> next, a ran, int n, IEnumerable<T1> inSeq)
        {
            T1[] array = SeqModule.ToArray(inSeq);
            if (n >= array.Length)
            {
                return ArrayModule.ToSeq(array);
            }
            // The caller's curried next function is applied to ran and the candidate count for
            // each element.
            return ArrayModule.ToSeq(Choose(possibleLength => FSharpFunc<a, int>.InvokeFast(next, ran, possibleLength), array, Array.Empty<T1>(), n));
        }

        private static T1[] Choose<T1>(Func<int, int> next, T1[] possible, T1[] keepAccumulator, int stillToChoose)
        {
            while (true)
            {
                // With a uniform draw in [0, length), each element is kept with probability
                // stillToChoose/length.
                Tuple<T1[], T1[]> parts = ArrayModule.Partition(FSharpFunc<T1, bool>.FromConverter(_ => next(possible.Length) < stillToChoose), possible);
                T1[] keep = parts.Item1;
                T1[] reduced = parts.Item2;
                if (keep.Length == stillToChoose)
                {
                    return ArrayModule.Concat(new[] { keepAccumulator, keep });
                }
                // Example: 10 candidates and 3 wanted; keeping 5 narrows the search to those 5,
                // while keeping 2 banks them and asks for 1 more from the other 8.
                if (keep.Length > stillToChoose)
                {
                    possible = keep;
                }
                else
                {
                    keepAccumulator = ArrayModule.Concat(new[] { keepAccumulator, keep });
                    stillToChoose = stillToChoose - keep.Length;
                    possible = reduced;
                }
            }
        }
    }
}
