using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib

{
    /// <summary>
    /// Statistical computations for Statistical Analysis Types
    /// </summary>
    public static class Statistics
    {
        static internal FSharpFunc<Tuple<double, FSharpList<T>>, FSharpFunc<Tuple<double, T>, Tuple<double, FSharpList<T>>>> CreateVarianceAccumulator<T>(double proportionOfVariance, double sum)
        {
            // Folder over (proportion, variable) pairs. The state is the running proportion and
            // the chosen variables.
            FSharpFunc<Tuple<double, FSharpList<T>>, FSharpFunc<Tuple<double, T>, Tuple<double, FSharpList<T>>>> func = FuncConvert.FromFunc((Tuple<double, FSharpList<T>> tupledArg, Tuple<double, T> b) =>
            {
                var l = tupledArg.Item1;
                var i = tupledArg.Item2;

                var k = b.Item1;
                var j = b.Item2;

                // add variables to an untilised list if the variables proportion of variance 
                // causes the the sum of the utilised variables proportions to be less than some number
                if (l < proportionOfVariance * sum)
                {
                    // The check uses the total before this item is added, so the item that crosses
                    // the threshold is still kept. Cons places it at the front, so the list ends
                    // up in reverse order.
                    return Tuple.Create(l + k, FSharpList<T>.Cons(j, i));
                }
                else
                {
                    // Once the threshold is reached, every later item is skipped.
                    return Tuple.Create(l, i);
                }
            });

            return func;
        }
    }
}
