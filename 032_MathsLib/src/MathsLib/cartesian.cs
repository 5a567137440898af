/*
 * Builds lazy cartesian products with F# Seq functions; the three-way product nests the two-way
 * one and flattens the tuples.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    public static class Cartesian
    {
        /// <summary>
        /// Computes the cartesian product of the two sequences.
        /// </summary>
        public static IEnumerable<Tuple<a, b>> prod<a, b>(IEnumerable<a> seq1, IEnumerable<b> seq2)
        {
            // seq1 is the outer loop, so [1, 2] × [x, y] gives (1, x), (1, y), (2, x), (2, y);
            // seq2 is enumerated again for each element of seq1.
            return (SeqModule.Collect<a, IEnumerable<Tuple<a, b>>, Tuple<a, b>>(FSharpFunc<a, IEnumerable<Tuple<a, b>>>.FromConverter(i => SeqModule.Map(FSharpFunc<b, Tuple<a, b>>.FromConverter(j => new Tuple<a, b>(i, j)), seq2)), seq1));
        }

        /// <summary>
        /// Computes the cartesian product of the three sequences.
        /// </summary>
        public static IEnumerable<Tuple<a, b, c>> prod3<a, b, c>(IEnumerable<a> seq1, IEnumerable<b> seq2, IEnumerable<c> seq3)
        {
            // Pairs ((a, b), c) from the nested product are flattened to (a, b, c).
            return (SeqModule.Map(FSharpFunc<Tuple<Tuple<a, b>, c>, Tuple<a, b, c>>.FromConverter(i => new Tuple<a, b, c>(i.Item1.Item1, i.Item1.Item2, i.Item2)), 
                        prod(prod(seq1, seq2), seq3)));
        }
    }
}
