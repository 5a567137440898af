/*
 * Computes medians with F# Seq functions, for doubles and for floats, either directly or through a
 * key selector. Each overload follows the same steps. It rejects an empty input, counts the items
 * and sorts by the key. It then keeps only the first length / 2 + 1 sorted items and reads the
 * middle from them. The source is enumerated separately for the emptiness check, the count and the
 * sort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LocalisationLib;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    public static class EnumerableExtensionsMathsFSharp
    {
        public static double Median<TSource>(this IEnumerable<TSource> sequence, Func<TSource, double> medianFunc)
        {
            var sortKey = FuncConvert.FromFunc(medianFunc);
            // An empty sequence has no median and throws InvalidOperationException.
            if (SeqModule.IsEmpty(sequence)) throw new InvalidOperationException(Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
            var length = SeqModule.Length(sequence);
            // Only items up to and including the upper middle are kept. For length 5 this keeps
            // indices 0..2; for length 4 it keeps 0..2 as well.
            var upToMiddle = SeqModule.Truncate(length / 2 + 1, SeqModule.SortBy(sortKey, sequence));
            if (length % 2 == 0)
                return SeqModule.Skip(length / 2 - 1, upToMiddle).Average(medianFunc);
            // For an odd count the single middle item is taken. For length 5, Skip(2) leaves index
            // 2 at the head.
            return medianFunc(SeqModule.Head(SeqModule.Skip(length / 2, upToMiddle)));
        }

        public static double Median(this IEnumerable<double> sequence)
        {
            if (SeqModule.IsEmpty(sequence)) throw new InvalidOperationException(Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
            var length = SeqModule.Length(sequence);
            // Sorts by the values themselves, using an identity key.
            var upToMiddle = SeqModule.Truncate(length / 2 + 1, SeqModule.SortBy(FuncConvert.FromFunc<double, double>(x => x), sequence));
            if (length % 2 == 0)
                return SeqModule.Skip(length / 2 - 1, upToMiddle).Average();
            return SeqModule.Head(SeqModule.Skip(length / 2, upToMiddle));
        }

        /// <summary>
        /// Same index arithmetic as the double overload, but the key and the result are float.
        /// </summary>
        public static float Median<TSource>(this IEnumerable<TSource> sequence, Func<TSource, float> medianFunc)
        {
			var sortKey = FuncConvert.FromFunc(medianFunc);
			if (SeqModule.IsEmpty(sequence)) throw new InvalidOperationException(Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
			var length = SeqModule.Length(sequence);
			var upToMiddle = SeqModule.Truncate(length / 2 + 1, SeqModule.SortBy(sortKey, sequence));
			if (length % 2 == 0)
				return SeqModule.Skip(length / 2 - 1, upToMiddle).Average(medianFunc);
			return medianFunc(SeqModule.Head(SeqModule.Skip(length / 2, upToMiddle)));
        }

        public static float Median(this IEnumerable<float> sequence)
        {
			if (SeqModule.IsEmpty(sequence)) throw new InvalidOperationException(Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
			var length = SeqModule.Length(sequence);
			var upToMiddle = SeqModule.Truncate(length / 2 + 1, SeqModule.SortBy(FuncConvert.FromFunc<float, float>(x => x), sequence));
			if (length % 2 == 0)
				return SeqModule.Skip(length / 2 - 1, upToMiddle).Average();
			return SeqModule.Head(SeqModule.Skip(length / 2, upToMiddle));
        }
    }
}
