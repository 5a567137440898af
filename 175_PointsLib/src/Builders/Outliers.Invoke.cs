/*
 * Splits a sequence by an upper fence over its items' scores. Each filter scores every item once,
 * computes the fence over all the scores with UpperFence, and then filters the scored pairs in
 * input order. The small closure classes supply the pieces: pairing an item with its score,
 * comparing a score or a pair with a captured cutoff, applying a mapper before a predicate, and
 * calling a wrapped delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;

namespace PointsLib
{
  // The Invoke halves of the Outliers closures declared in Builders/PointsLibFSharp.cs. A positive
  // outlier is an item whose score lies above the upper Tukey fence, Q3 + 1.5 (Q3 - Q1).
  public static partial class Outliers
  {
    /// <summary>
    /// The upper fence of the scores: Q3 + 1.5 IQR, quartiles by linear interpolation.
    /// </summary>
    internal static double UpperFence(IEnumerable<double> scores)
    {
      // Sorting once lets both quartiles index the same array. With no scores the fence is
      // positive infinity, so no item counts as an outlier.
      var sorted = scores.OrderBy(score => score).ToArray();
      if (sorted.Length == 0)
        return double.PositiveInfinity;
      double Quartile(double fraction)
      {
        // Interpolates between the two nearest ranks. For [1,2,3,4], Q1 sits at position 0.75 and
        // gives 1 + 0.75 × 1 = 1.75, and Q3 sits at 2.25 and gives 3.25.
        double position = fraction * (sorted.Length - 1);
        int below = (int)Math.Floor(position);
        // The clamp handles a single score, where position 0 would otherwise read index 1.
        int above = Math.Min(below + 1, sorted.Length - 1);
        return sorted[below] + (position - below) * (sorted[above] - sorted[below]);
      }
      double q1 = Quartile(0.25);
      double q3 = Quartile(0.75);
      // Continuing the example, the fence is 3.25 + 1.5 × 1.5 = 5.5. With one score, both
      // quartiles equal that score, so the fence is the score itself.
      return q3 + 1.5 * (q3 - q1);
    }

    internal sealed partial class ScoreTupler<T> { public override Tuple<T, double> Invoke(T x) => Tuple.Create(x, func.Invoke(x)); }
    internal sealed partial class ScoreTuplerTwo<T> { public override Tuple<T, double> Invoke(T x) => Tuple.Create(x, func.Invoke(x)); }
    internal sealed partial class ScoreTuplerThree<T> { public override Tuple<T, double> Invoke(T x) => Tuple.Create(x, func.Invoke(x)); }
    internal sealed partial class CutoffPredicateOne { public override bool Invoke(double score) => score > cutoff; }
    internal sealed partial class CutoffPredicateTwo { public override bool Invoke(double score) => score <= cutoff; }
    internal sealed partial class ValueMapperFilterOne<T> { public override bool Invoke(Tuple<T, double> t) => func2.Invoke(FSharpFunc<T, double>.InvokeFast(Mapper, t.Item1, t.Item2)); }
    internal sealed partial class ValueMapperFilterTwo<T> { public override bool Invoke(Tuple<T, double> t) => func2.Invoke(FSharpFunc<T, double>.InvokeFast(Mapper, t.Item1, t.Item2)); }
    internal sealed partial class CutoffPredicateThree<T> { public override bool Invoke(Tuple<T, double> t) => t.Item2 > cutoff; }
    internal sealed partial class CutoffPredicateFour<T> { public override bool Invoke(Tuple<T, double> t) => t.Item2 > cutoff; }
    internal sealed partial class CutoffPredicateFive<T> { public override bool Invoke(Tuple<T, double> t) => t.Item2 <= cutoff; }
    internal sealed partial class CutoffPredicateSix<T> { public override bool Invoke(Tuple<T, double> t) => t.Item2 <= cutoff; }
    internal sealed partial class DelegateScorer<T> { public override double Invoke(T x) => func(x); }
    internal sealed partial class DelegateScorerTwo<T> { public override double Invoke(T x) => func(x); }

    internal sealed partial class PositiveOutlierFilter<T>
    {
      /// <summary>The items scoring above the upper fence, in input order.</summary>
      public override IEnumerable<T> Invoke(IEnumerable<T> sequence)
      {
        // Scoring into an array calls the scorer once per item, so the fence and the filter use
        // the same scores.
        var scored = sequence.Select(new ScoreTupler<T>(func).Invoke).ToArray();
        var cutoff = UpperFence(scored.Select(t => t.Item2));
        // The test is strictly greater, so a score equal to the fence is not an outlier and is
        // kept by the other filter instead.
        return scored.Where(new CutoffPredicateThree<T>(cutoff).Invoke).Select(ItemOneSelector<T>.Default.Invoke).ToArray();
      }
    }

    internal sealed partial class WithoutPositiveOutlierFilter<T>
    {
      /// <summary>The items scoring at or below the upper fence, in input order.</summary>
      public override IEnumerable<T> Invoke(IEnumerable<T> sequence)
      {
        // Uses the same scoring and fence as the positive filter, with the test reversed to at or
        // below the fence.
        var scored = sequence.Select(new ScoreTuplerThree<T>(func).Invoke).ToArray();
        var cutoff = UpperFence(scored.Select(t => t.Item2));
        return scored.Where(new CutoffPredicateFive<T>(cutoff).Invoke).Select(ItemOneSelectorFive<T>.Default.Invoke).ToArray();
      }
    }
  }
}
