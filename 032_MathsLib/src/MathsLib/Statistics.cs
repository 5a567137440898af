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
            return FuncConvert.FromFunc((Tuple<double, FSharpList<T>> state, Tuple<double, T> pair) =>
            {
                var runningProportion = state.Item1;
                var chosen = state.Item2;

                var proportion = pair.Item1;
                var variable = pair.Item2;

                // add variables to an untilised list if the variables proportion of variance 
                // causes the the sum of the utilised variables proportions to be less than some number
                if (runningProportion < proportionOfVariance * sum)
                {
                    // The check uses the total before this item is added, so the item that crosses
                    // the threshold is still kept. Cons places it at the front, so the list ends
                    // up in reverse order.
                    return Tuple.Create(runningProportion + proportion, FSharpList<T>.Cons(variable, chosen));
                }
                else
                {
                    // Once the threshold is reached, every later item is skipped.
                    return Tuple.Create(runningProportion, chosen);
                }
            });
        }
    }
}
