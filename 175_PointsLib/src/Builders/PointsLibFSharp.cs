/*
 * Provides geometry and selection helpers as F# style modules, plus a holder for one shared
 * builder instance. Lines measures a point against a line by taking the displacement between the
 * point and the line's anchor and passing it through PerpendicularProjection with the line's
 * direction vector. SpatialTree picks an exact number of random elements from an array by repeated
 * random partitioning. Outliers turns a scoring function into a reusable sequence filter. Its many
 * small FSharpFunc subclasses are closures that pair items with scores, compare and cut off
 * scores, and map pairs back to items.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Builders
{
  /// <summary>
  /// Holds process-wide state that the static constructor sets up once, on first access to this
  /// class.
  /// </summary>
  internal static class BuilderHolder
  {
    /// <summary>
    /// The single MaybeBuilder instance shared by every caller that reads it through this holder.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly PointsLib.Expressions.MaybeBuilder Builder;
    /// <summary>
    /// A static counter that starts at zero, since the static constructor never assigns it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static Int32 Counter;

    /// <summary>
    /// Runs once before the first use of Builder or Counter, so Builder is never null when read.
    /// </summary>
    static BuilderHolder()
    {
      Builder = new PointsLib.Expressions.MaybeBuilder();
    }
  }
}

namespace PointsLib
{
  /// <summary>
  /// Marked as an F# module so F# callers see these static methods as module functions over a Line.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class Lines
  {
    /// <summary>
    /// The result is a length, so it is zero or more; see sqDistance for the squared form of the
    /// same value.
    /// </summary>
    public static double distance<T>(Line line, T otherPoint) where T : I3DCoordinate
    {
      // The vector from the point to the anchor; its direction is flipped relative to
      // DisplacementToPoint as used in closestLinePointTo, but only its magnitude after projection
      // is used here.
      var toAnchor = line.anchorPoint.AsVector3d() - otherPoint.AsVector3d();
      // PerpendicularProjection is taken against the line's direction vector, and the magnitude of
      // that result is returned as the distance.
      return toAnchor.PerpendicularProjection(line.directionVector).Magnitude;
    }

    /// <summary>
    /// Computes the same projected vector as distance but returns its SqMagnitude, so comparing two
    /// results orders them the same way as comparing distances.
    /// </summary>
    public static double sqDistance<T>(Line line, T otherPoint) where T : I3DCoordinate
    {
      var toAnchor = line.anchorPoint.AsVector3d() - otherPoint.AsVector3d();
      return toAnchor.PerpendicularProjection(line.directionVector).SqMagnitude;
    }

    /// <summary>
    /// Returns a new coordinate, found by moving the given point by the projected displacement
    /// toward the anchor.
    /// </summary>
    public static I3DCoordinate closestLinePointTo<T>(Line line, T point) where T : I3DCoordinate
    {
      // Takes the displacement from the point to the anchor and keeps what PerpendicularProjection
      // returns for it against the direction vector.
      var perpendicular = CoordinateExtensionsFSharp.DisplacementToPoint(point, line.anchorPoint).PerpendicularProjection(line.directionVector);
      // Adding that vector to the point gives the result, so the returned coordinate is built from
      // the input point, not from the anchor.
      return point.AddVector(perpendicular);
    }
  }

  /// <summary>
  /// Marked as an F# module so its functions appear as module members to F# code.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class SpatialTree
  {
    /// <summary>
    /// Returns keepAccumulator followed by exactly stillToChoose elements drawn at random from
    /// possible. Each pass keeps every candidate with chance stillToChoose / possible.Length, then
    /// narrows or accumulates until one pass hits the count. Example with 10 candidates and 3
    /// wanted: a pass picks 5, so those 5 become the candidates; the next pass picks 2, which are
    /// kept, leaving 1 to find among the other 3; a pass that picks 1 ends the loop with 3 new
    /// elements.
    /// </summary>
    internal static T[] PartitionToCount<T>(Random ran, T[] possible, T[] keepAccumulator, int stillToChoose)
    {
      // Guards the loop: with fewer candidates than wanted, no pass could ever reach the count.
      if (stillToChoose > possible.Length)
      {
        throw new ArgumentOutOfRangeException(nameof(stillToChoose), "Cannot choose more items than there are candidates.");
      }
      // Each pass builds a fresh predicate, so it reads the current candidate array and remaining
      // count rather than the original ones.
      while (true)
      {
        // ArrayModule.Partition keeps the input order inside each part: Item1 holds the elements
        // the predicate accepted, and Item2 holds the rest.
        var partitioned = ArrayModule.Partition(new RandomPartitionPredicate<T>(ran, possible, stillToChoose), possible);
        var rest = partitioned.Item2;
        var chosen = partitioned.Item1;
        // This is the only exit. If stillToChoose is zero, a pass picks nothing and the method
        // returns keepAccumulator at once. A stillToChoose larger than the candidate count is
        // rejected before the loop, since an empty remainder could never fill the count.
        if (chosen.Length == stillToChoose)
        {
          return ArrayModule.Concat(FSharpList<T[]>.Cons(keepAccumulator, FSharpList<T[]>.Cons(chosen, FSharpList<T[]>.Empty)));
        }
        // Too many picked: the chosen elements become the only candidates, and the rejected ones
        // drop out, so the final picks are all drawn from this subset.
        if (chosen.Length > stillToChoose)
        {
          // keepAccumulator and stillToChoose stay unchanged here; only the pool shrinks, or stays
          // the same when a pass picks every candidate.
          possible = chosen;
        }
        else
        {
          // Too few picked: all of them are kept for good, appended after the earlier picks, so
          // elements from earlier passes come before later ones in the result.
          keepAccumulator = ArrayModule.Concat(FSharpList<T[]>.Cons(keepAccumulator, FSharpList<T[]>.Cons(chosen, FSharpList<T[]>.Empty)));
          // The count still wanted drops by the number just kept. The next pass draws only from
          // the elements that were not picked, so no element can be chosen twice.
          stillToChoose = stillToChoose - chosen.Length;
          possible = rest;
        }
      }
    }

    /// <summary>
    /// A closure object that stands in for the F# lambda passed to ArrayModule.Partition; it
    /// carries the random source and the values of the current pass.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class RandomPartitionPredicate<T> : FSharpFunc<T, bool>
    {
      /// <summary>
      /// Shared with the caller, so each Invoke advances the same Random sequence that
      /// PartitionToCount was given.
      /// </summary>
      public System.Random ran;
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public T[] possible;
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Int32 stillToChoose;

      internal RandomPartitionPredicate(System.Random ran, T[] possible, Int32 stillToChoose)
      {
        this.ran = ran;
        this.possible = possible;
        this.stillToChoose = stillToChoose;
      }

      /// <summary>
      /// ran.Next(n) returns an integer from 0 to n - 1, so this is true with chance stillToChoose
      /// / n. For example, with 4 candidates and 1 wanted it accepts about one in four. When
      /// stillToChoose equals the candidate count it accepts every element.
      /// </summary>
      public override bool Invoke(T element) => ran.Next(possible.Length) < stillToChoose;
    }
  }

  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class Outliers
  {
    /// <summary>
    /// Returns a function object that holds func; applying it to a sequence runs the filter, so one
    /// scorer can be reused on many sequences.
    /// </summary>
    public static FSharpFunc<IEnumerable<T>, IEnumerable<T>> positiveOutliers<T>(FSharpFunc<T, double> func) => new PositiveOutlierFilter<T>(func);

    /// <summary>
    /// Like positiveOutliers, this captures func in a function object and does no work until the
    /// object is invoked on a sequence.
    /// </summary>
    public static FSharpFunc<IEnumerable<T>, IEnumerable<T>> withoutPositiveOutliers<T>(FSharpFunc<T, double> func) => new WithoutPositiveOutlierFilter<T>(func);

    /// <summary>
    /// An entry point for callers using .NET delegates: it wraps the delegate as an F# scorer,
    /// builds the filter and applies it to the sequence in one call.
    /// </summary>
    public static IEnumerable<T> positiveOutliersSystem<T>(Func<T, double> func, IEnumerable<T> sequence)
    {
      return positiveOutliers<T>(new DelegateScorer<T>(func)).Invoke(sequence);
    }

    /// <summary>
    /// The delegate-based form of withoutPositiveOutliers, with the same wrap, build and apply
    /// steps.
    /// </summary>
    public static IEnumerable<T> withoutPositiveOutliersSystem<T>(Func<T, double> func, IEnumerable<T> sequence)
    {
      return withoutPositiveOutliers<T>(new DelegateScorerTwo<T>(func)).Invoke(sequence);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class ScoreTupler<T> : FSharpFunc<T, Tuple<T, double>>
    {
      /// <summary>
      /// The scorer whose result is paired with each item.
      /// </summary>
      public FSharpFunc<T, double> func;

      internal ScoreTupler(FSharpFunc<T, double> func) => this.func = func;
    }

    /// <summary>
    /// A stateless two-argument closure. It is true only when the left pair's score is strictly
    /// lower, so pairs with equal scores, such as 2.0 and 2.0, give false.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ScoreComparerOne<T> : OptimizedClosures.FSharpFunc<Tuple<T, double>, Tuple<T, double>, bool>
    {
      internal ScoreComparerOne()
      {
      }

      public override bool Invoke(Tuple<T, double> left, Tuple<T, double> right) => left.Item2 < right.Item2;

      /// <summary>
      /// Holds no state, so one shared instance for each T serves every use.
      /// </summary>
      internal static readonly ScoreComparerOne<T> Default;

      static ScoreComparerOne()
      {
        Default = new ScoreComparerOne<T>();
      }
    }

    /// <summary>
    /// Performs the same strict less-than test on Item2 as ScoreComparerOne, with its own shared
    /// instance.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ScoreComparerTwo<T> : OptimizedClosures.FSharpFunc<Tuple<T, double>, Tuple<T, double>, bool>
    {
      internal ScoreComparerTwo()
      {
      }

      public override bool Invoke(Tuple<T, double> left, Tuple<T, double> right) => left.Item2 < right.Item2;

      internal static readonly ScoreComparerTwo<T> Default;

      static ScoreComparerTwo()
      {
        Default = new ScoreComparerTwo<T>();
      }
    }

    /// <summary>
    /// Ignores the item and returns the score. As an OptimizedClosures two-argument function, it is
    /// also an FSharpFunc&lt;T, FSharpFunc&lt;double, double&gt;&gt;, the type of the Mapper fields
    /// below.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class SecondArgumentSelector<T> : OptimizedClosures.FSharpFunc<T, double, double>
    {
      internal SecondArgumentSelector()
      {
      }

      public override double Invoke(T item, double score) => score;

      internal static readonly SecondArgumentSelector<T> Default;

      static SecondArgumentSelector()
      {
        Default = new SecondArgumentSelector<T>();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class CutoffPredicateOne : FSharpFunc<double, bool>
    {
      /// <summary>
      /// The threshold this predicate tests each score against.
      /// </summary>
      public Double cutoff;

      internal CutoffPredicateOne(double cutoff) => this.cutoff = cutoff;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class ValueMapperFilterOne<T> : FSharpFunc<Tuple<T, double>, bool>
    {
      /// <summary>
      /// A curried function from an item and then its score to a mapped value;
      /// SecondArgumentSelector fits here and hands back the raw score.
      /// </summary>
      public FSharpFunc<T, FSharpFunc<double, double>> Mapper;
      /// <summary>
      /// The predicate applied after the mapping; CutoffPredicateOne has the matching
      /// double-to-bool type.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<double, bool> func2;

      internal ValueMapperFilterOne(FSharpFunc<T, FSharpFunc<double, double>> mapper, FSharpFunc<double, bool> func2)
      {
        this.Mapper = mapper;
        this.func2 = func2;
      }
    }

    /// <summary>
    /// Like SecondArgumentSelector, it drops the item and returns the score unchanged.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class SecondArgumentSelectorTwo<T> : OptimizedClosures.FSharpFunc<T, double, double>
    {
      internal SecondArgumentSelectorTwo()
      {
      }

      public override double Invoke(T item, double score) => score;

      internal static readonly SecondArgumentSelectorTwo<T> Default;

      static SecondArgumentSelectorTwo()
      {
        Default = new SecondArgumentSelectorTwo<T>();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class CutoffPredicateTwo : FSharpFunc<double, bool>
    {
      /// <summary>
      /// The threshold for this second predicate over bare scores.
      /// </summary>
      public Double cutoff;

      internal CutoffPredicateTwo(double cutoff) => this.cutoff = cutoff;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class ValueMapperFilterTwo<T> : FSharpFunc<Tuple<T, double>, bool>
    {
      /// <summary>
      /// Mapper and func2 play the same roles as in ValueMapperFilterOne.
      /// </summary>
      public FSharpFunc<T, FSharpFunc<double, double>> Mapper;
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<double, bool> func2;

      internal ValueMapperFilterTwo(FSharpFunc<T, FSharpFunc<double, double>> mapper, FSharpFunc<double, bool> func2)
      {
        this.Mapper = mapper;
        this.func2 = func2;
      }
    }

    /// <summary>
    /// Strips the score from a pair and hands back the item, for use after filtering on scores is
    /// done.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ItemOneSelector<T> : FSharpFunc<Tuple<T, double>, T>
    {
      internal ItemOneSelector()
      {
      }

      public override T Invoke(Tuple<T, double> itemAndScore) => itemAndScore.Item1;

      internal static readonly ItemOneSelector<T> Default;

      static ItemOneSelector()
      {
        Default = new ItemOneSelector<T>();
      }
    }

    /// <summary>
    /// Returns Item1 of the pair, the same as ItemOneSelector.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ItemOneSelectorTwo<T> : FSharpFunc<Tuple<T, double>, T>
    {
      internal ItemOneSelectorTwo()
      {
      }

      public override T Invoke(Tuple<T, double> itemAndScore) => itemAndScore.Item1;

      internal static readonly ItemOneSelectorTwo<T> Default;

      static ItemOneSelectorTwo()
      {
        Default = new ItemOneSelectorTwo<T>();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class ScoreTuplerTwo<T> : FSharpFunc<T, Tuple<T, double>>
    {
      /// <summary>
      /// The scorer that this tupler pairs with each item.
      /// </summary>
      public FSharpFunc<T, double> func;

      internal ScoreTuplerTwo(FSharpFunc<T, double> func) => this.func = func;
    }

    /// <summary>
    /// These two comparers also test strictly lower score on the left, so ties give false.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ScoreComparerThree<T> : OptimizedClosures.FSharpFunc<Tuple<T, double>, Tuple<T, double>, bool>
    {
      internal ScoreComparerThree()
      {
      }

      public override bool Invoke(Tuple<T, double> left, Tuple<T, double> right) => left.Item2 < right.Item2;

      internal static readonly ScoreComparerThree<T> Default;

      static ScoreComparerThree()
      {
        Default = new ScoreComparerThree<T>();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ScoreComparerFour<T> : OptimizedClosures.FSharpFunc<Tuple<T, double>, Tuple<T, double>, bool>
    {
      internal ScoreComparerFour()
      {
      }

      public override bool Invoke(Tuple<T, double> left, Tuple<T, double> right) => left.Item2 < right.Item2;

      internal static readonly ScoreComparerFour<T> Default;

      static ScoreComparerFour()
      {
        Default = new ScoreComparerFour<T>();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class CutoffPredicateThree<T> : FSharpFunc<Tuple<T, double>, bool>
    {
      /// <summary>
      /// A predicate over item and score pairs that carries its threshold.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Double cutoff;

      internal CutoffPredicateThree(double cutoff) => this.cutoff = cutoff;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class CutoffPredicateFour<T> : FSharpFunc<Tuple<T, double>, bool>
    {
      /// <summary>
      /// The threshold this pair predicate tests against.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Double cutoff;

      internal CutoffPredicateFour(double cutoff) => this.cutoff = cutoff;
    }

    /// <summary>
    /// Both selectors return the item and drop the score.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ItemOneSelectorThree<T> : FSharpFunc<Tuple<T, double>, T>
    {
      internal ItemOneSelectorThree()
      {
      }

      public override T Invoke(Tuple<T, double> itemAndScore) => itemAndScore.Item1;

      internal static readonly ItemOneSelectorThree<T> Default;

      static ItemOneSelectorThree()
      {
        Default = new ItemOneSelectorThree<T>();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ItemOneSelectorFour<T> : FSharpFunc<Tuple<T, double>, T>
    {
      internal ItemOneSelectorFour()
      {
      }

      public override T Invoke(Tuple<T, double> itemAndScore) => itemAndScore.Item1;

      internal static readonly ItemOneSelectorFour<T> Default;

      static ItemOneSelectorFour()
      {
        Default = new ItemOneSelectorFour<T>();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class PositiveOutlierFilter<T> : FSharpFunc<IEnumerable<T>, IEnumerable<T>>
    {
      /// <summary>
      /// The scorer that this filter applies to each element of the sequence it is given.
      /// </summary>
      public FSharpFunc<T, double> func;

      internal PositiveOutlierFilter(FSharpFunc<T, double> func) => this.func = func;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class ScoreTuplerThree<T> : FSharpFunc<T, Tuple<T, double>>
    {
      /// <summary>
      /// The scorer captured for this third pairing closure.
      /// </summary>
      public FSharpFunc<T, double> func;

      internal ScoreTuplerThree(FSharpFunc<T, double> func) => this.func = func;
    }

    /// <summary>
    /// Here too the left score must be strictly lower for a true result.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ScoreComparerFive<T> : OptimizedClosures.FSharpFunc<Tuple<T, double>, Tuple<T, double>, bool>
    {
      internal ScoreComparerFive()
      {
      }

      public override bool Invoke(Tuple<T, double> left, Tuple<T, double> right) => left.Item2 < right.Item2;

      internal static readonly ScoreComparerFive<T> Default;

      static ScoreComparerFive()
      {
        Default = new ScoreComparerFive<T>();
      }
    }

    /// <summary>
    /// Performs the same strict less-than test on the scores.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ScoreComparerSix<T> : OptimizedClosures.FSharpFunc<Tuple<T, double>, Tuple<T, double>, bool>
    {
      internal ScoreComparerSix()
      {
      }

      public override bool Invoke(Tuple<T, double> left, Tuple<T, double> right) => left.Item2 < right.Item2;

      internal static readonly ScoreComparerSix<T> Default;

      static ScoreComparerSix()
      {
        Default = new ScoreComparerSix<T>();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class CutoffPredicateFive<T> : FSharpFunc<Tuple<T, double>, bool>
    {
      /// <summary>
      /// The threshold captured for this pair predicate.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Double cutoff;

      internal CutoffPredicateFive(double cutoff) => this.cutoff = cutoff;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class CutoffPredicateSix<T> : FSharpFunc<Tuple<T, double>, bool>
    {
      /// <summary>
      /// The threshold captured for the last pair predicate.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Double cutoff;

      internal CutoffPredicateSix(double cutoff) => this.cutoff = cutoff;
    }

    /// <summary>
    /// These selectors return the item from each pair, leaving the score behind.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ItemOneSelectorFive<T> : FSharpFunc<Tuple<T, double>, T>
    {
      internal ItemOneSelectorFive()
      {
      }

      public override T Invoke(Tuple<T, double> itemAndScore) => itemAndScore.Item1;

      internal static readonly ItemOneSelectorFive<T> Default;

      static ItemOneSelectorFive()
      {
        Default = new ItemOneSelectorFive<T>();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed class ItemOneSelectorSix<T> : FSharpFunc<Tuple<T, double>, T>
    {
      internal ItemOneSelectorSix()
      {
      }

      public override T Invoke(Tuple<T, double> itemAndScore) => itemAndScore.Item1;

      internal static readonly ItemOneSelectorSix<T> Default;

      static ItemOneSelectorSix()
      {
        Default = new ItemOneSelectorSix<T>();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class WithoutPositiveOutlierFilter<T> : FSharpFunc<IEnumerable<T>, IEnumerable<T>>
    {
      /// <summary>
      /// The scorer for the complementary filter, which is built by withoutPositiveOutliers.
      /// </summary>
      public FSharpFunc<T, double> func;

      internal WithoutPositiveOutlierFilter(FSharpFunc<T, double> func) => this.func = func;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class DelegateScorer<T> : FSharpFunc<T, double>
    {
      /// <summary>
      /// The .NET delegate that this FSharpFunc subclass holds, so it can be passed where
      /// positiveOutliers expects an F# scorer.
      /// </summary>
      public Func<T, double> func;

      internal DelegateScorer(Func<T, double> func) => this.func = func;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Serializable]
    internal sealed partial class DelegateScorerTwo<T> : FSharpFunc<T, double>
    {
      /// <summary>
      /// The delegate held for withoutPositiveOutliersSystem, used in the same way as in
      /// DelegateScorer.
      /// </summary>
      public Func<T, double> func;

      internal DelegateScorerTwo(Func<T, double> func) => this.func = func;
    }
  }
}
