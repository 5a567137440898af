/*
 * Entry points for .NET callers that wrap Func delegates in F# function adapters and pass them to
 * Dict.histogram and Dict.enbin. Histogram counts the items from the sequence in numberOfBins
 * bins, and Embin groups the keys by the value the categoriser returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using Adapters;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class DictionaryMaker
    {
        public static IReadOnlyDictionary<a, int> Histogram<a, b>(IEnumerable<a> sequence, int numberOfBins, Func<a, b> comparisonFunction)
        {
            // Dict.histogram takes its arguments in the order function, bin count, sequence, which
            // differs from this method's own order.
            return Dict.histogram<a, b>(new FuncWrappers.ComparisonFuncAdapter<a, b>(comparisonFunction), numberOfBins, sequence);
        }
        public static IReadOnlyDictionary<value, IEnumerable<key>> Embin<key, value>(IEnumerable<key> sequence, Func<key, value> categoriser)
        {
            return Dict.enbin<key, value, IEnumerable<key>>(new FuncWrappers.CategoriserAdapter<key, value>(categoriser), sequence);
        }
    }
}
