/*
 * Picks one pivot point from a sequence, using a caller-supplied func that maps each point to a
 * double. Each public function copies the points into an array. When there are more candidates
 * than needed, it passes that array, an empty accumulator and a target count to a selector
 * closure: the target is 1 for random and WeightedRandom and 3 for the median-of-three functions.
 * The selector is built by an FSharpTypeFunc factory specialized to the element type, and it
 * repeatedly partitions the candidates with a predicate rebuilt on each pass until it has exactly
 * the target number. The median-of-three functions then return whichever of the three picks has a
 * projected value between the other two, while median hands a projected comparer to
 * SeqCustom.median.
 */
namespace PointsLib.DataStructures {
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class Pivots {
    /// <summary>
    /// Copies points to an array; with two or more candidates it asks RandomPivotSelector for one
    /// element, starting from an empty accumulator, and otherwise keeps the array as is. The result
    /// is the head of that array, so a single point comes back unchanged and an empty sequence
    /// makes Seq.head throw an ArgumentException.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static T random<TRandom, T>(TRandom ran, global::Microsoft.FSharp.Core.FSharpFunc<T, double> func, global::System.Collections.Generic.IEnumerable<T> points) {
      // Materialising to an array lets the selector measure and partition the candidates; points
      // is enumerated once here.
      T[] possible =
        global::Microsoft.FSharp.Collections.SeqModule.ToArray<T>(points);

      T[] triple;
      // Only arrays of length 2 or more reach the selector: with length 1 the sole point is
      // already the answer, and with length 0 the head call below throws.
      if (1 < global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(possible))
      {
        // The factory carries the random source, and its Specialize<T> produces a closure typed
        // for this element type.
        global::Microsoft.FSharp.Core.FSharpTypeFunc chooser =
          new RandomPivotFactory<TRandom>(ran);
        global::Microsoft.FSharp.Core.FSharpTypeFunc factory = chooser;
        T[] source = possible;
        // The selector starts with nothing accumulated and a target of 1, so a returned triple
        // holds exactly one element.
        T[] accumulator = global::System.Array.Empty<T>();
        int count = 1;

        // InvokeFast passes all three curried arguments at once; because the specialized object
        // derives from the optimized three-argument closure, its Invoke(possible, keepAccumulator,
        // stillToChoose) runs directly without intermediate closures.
        triple =
          global::Microsoft.FSharp.Core.FSharpFunc<T[], T[]>.InvokeFast<int, T[]>((global::Microsoft.FSharp.Core.FSharpFunc<T[], global::Microsoft.FSharp.Core.FSharpFunc<T[], global::Microsoft.FSharp.Core.FSharpFunc<int, T[]>>>)factory.Specialize<T>(), source, accumulator, count);
      }
      else {
        triple = possible;
      }

      // Seq.head yields the first element: the single selected one, or the first of a short array.
      return global::Microsoft.FSharp.Collections.SeqModule.Head<T>(global::Microsoft.FSharp.Collections.ArrayModule.ToSeq<T>(triple));
    }

    /// <summary>
    /// Same flow as random, except that the selector draws integers through next applied to ran and
    /// the current candidate count, and keeps a candidate whenever the draw is below the number
    /// still to choose. For example, with 6 candidates and 1 to choose, each candidate calls next
    /// ran 6 and is kept only on a result of 0 or less.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static T WeightedRandom<TRandom, T>(global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next, TRandom ran, global::Microsoft.FSharp.Core.FSharpFunc<T, double> func, global::System.Collections.Generic.IEnumerable<T> points) {
      T[] possible =
        global::Microsoft.FSharp.Collections.SeqModule.ToArray<T>(points);

      T[] triple;
      // Same two-or-more threshold as random: one point is returned directly, and none makes
      // Seq.head throw.
      if (1 < global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(possible))
      {
        // Both next and ran are captured, so every partition pass, which builds a fresh predicate,
        // draws from the same source.
        global::Microsoft.FSharp.Core.FSharpTypeFunc chooser =
          new WeightedPivotFactory<TRandom>(next, ran);

        global::Microsoft.FSharp.Core.FSharpTypeFunc factory = chooser;
        T[] source = possible;
        T[] accumulator = global::System.Array.Empty<T>();
        // A target of 1 with an empty accumulator means a returned triple holds exactly one point
        // taken from possible.
        int count = 1;
        triple =
          global::Microsoft.FSharp.Core.FSharpFunc<T[], T[]>.InvokeFast<int, T[]>((global::Microsoft.FSharp.Core.FSharpFunc<T[], global::Microsoft.FSharp.Core.FSharpFunc<T[], global::Microsoft.FSharp.Core.FSharpFunc<int, T[]>>>)factory.Specialize<T>(), source, accumulator, count);
      }
      else {
        triple = possible;
      }

      return global::Microsoft.FSharp.Collections.SeqModule.Head<T>(global::Microsoft.FSharp.Collections.ArrayModule.ToSeq<T>(triple));
    }

    /// <summary>
    /// Rejects an empty sequence, then reduces the points to at most three candidates: arrays of
    /// more than three go through MedianRandomSelector with a target of 3, and shorter ones are
    /// used whole. With exactly three candidates the result is the one whose projected value lies
    /// between the other two; with one or two it is simply the first.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static T medianOfThree<TRandom, T>(TRandom ran, global::Microsoft.FSharp.Core.FSharpFunc<T, double> func, global::System.Collections.Generic.IEnumerable<T> points) {
      // A shared stateless instance; specializing it gives the three-way median closure used at
      // the end.
      global::Microsoft.FSharp.Core.FSharpTypeFunc lessthan =
        MedianOfThreeFactory.Instance;

      // The emptiness check enumerates points, and ToArray enumerates it again, so a lazily
      // generated sequence is evaluated twice.
      if (global::Microsoft.FSharp.Collections.SeqModule.IsEmpty<T>(points))
        throw
          new global::System.ArgumentException("Sequence can't be empty");

      T[] array =
        global::Microsoft.FSharp.Collections.SeqModule.ToArray<T>(points);

      T[] triple;
      // The test is strictly more than three: four points are cut down to three by the selector,
      // while exactly three points go straight to the median step.
      if (3 < global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(array))
      {
        global::Microsoft.FSharp.Core.FSharpTypeFunc chooser =
          new MedianRandomFactory<TRandom>(ran);
        global::Microsoft.FSharp.Core.FSharpTypeFunc factory = chooser;
        T[] source = array;
        T[] accumulator = global::System.Array.Empty<T>();
        // Three picks are required so that the median step below receives a full triple.
        int count = 3;

        triple =
          global::Microsoft.FSharp.Core.FSharpFunc<T[], T[]>.InvokeFast<int, T[]>((global::Microsoft.FSharp.Core.FSharpFunc<T[], global::Microsoft.FSharp.Core.FSharpFunc<T[], global::Microsoft.FSharp.Core.FSharpFunc<int, T[]>>>)factory.Specialize<T>(), source, accumulator, count);
      }
      else {
        triple = array;
      }

      // possible holds the same candidates in the same order as triple.
      T[] possible =
        global::Microsoft.FSharp.Collections.SeqModule.ToArray<T>(global::Microsoft.FSharp.Collections.ArrayModule.ToSeq<T>(triple));

      // Length 3 means either three input points or a completed selection; lengths 1 and 2 fall
      // back to the first point, so points projecting to 7 and 3 yield the one projecting to 7.
      // ProjectedLessThan orders points by their func values, so the median is taken over the
      // projected doubles.
      if (global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(possible) == 3)
        return
          global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, bool>>, T>.InvokeFast<T, T, T>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, bool>>, global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, T>>>>)lessthan.Specialize<T>(), new ProjectedLessThan<T>(func), possible[0], possible[1], possible[2]);
      else
        return possible[0];
    }

    /// <summary>
    /// Same steps as medianOfThree, but the three candidates are drawn by
    /// WeightedMedianSpanSelector. Its predicate keeps a candidate when next applied to ran and the
    /// current candidate count returns less than the number still to choose. Empty input throws
    /// ArgumentException, one or two points return the first, and exactly three skip the draw.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static T WeightedMedianOfThree<TRandom, T>(global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next, TRandom ran, global::Microsoft.FSharp.Core.FSharpFunc<T, double> func, global::System.Collections.Generic.IEnumerable<T> points) {
      global::Microsoft.FSharp.Core.FSharpTypeFunc lessthan =
        WeightedMedianFactory.Instance;
      
      // The empty check comes before any other work, so the ArgumentException is raised before
      // next is ever called; points is enumerated here and again in ToArray.
      if (global::Microsoft.FSharp.Collections.SeqModule.IsEmpty<T>(points))
        throw
          new global::System.ArgumentException("Sequence can't be empty");

      T[] array =
        global::Microsoft.FSharp.Collections.SeqModule.ToArray<T>(points);

      T[] triple;
      // Only more than three points are sampled: 3 points pass straight to the median step, while
      // 10 points are cut to 3 by the selector.
      if (3 < global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(array))
      {
        // next and ran are captured here so that each per-pass predicate can draw from them.
        global::Microsoft.FSharp.Core.FSharpTypeFunc chooser =
          new WeightedMedianSpecializer<TRandom>(next, ran);
        global::Microsoft.FSharp.Core.FSharpTypeFunc factory = chooser;
        T[] source = array;
        T[] accumulator = global::System.Array.Empty<T>();
        int count = 3;
        triple =
          global::Microsoft.FSharp.Core.FSharpFunc<T[], T[]>.InvokeFast<int, T[]>((global::Microsoft.FSharp.Core.FSharpFunc<T[], global::Microsoft.FSharp.Core.FSharpFunc<T[], global::Microsoft.FSharp.Core.FSharpFunc<int, T[]>>>)factory.Specialize<T>(), source, accumulator, count);
      }
      else {
        triple = array;
      }

      T[] possible =
        global::Microsoft.FSharp.Collections.SeqModule.ToArray<T>(global::Microsoft.FSharp.Collections.ArrayModule.ToSeq<T>(triple));

      // Only a full triple goes through the median test, with ProjectedLessThanWeighted comparing
      // the func values using a strict <.
      if (global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(possible) == 3)
        return
          global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, bool>>, T>.InvokeFast<T, T, T>((global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, bool>>, global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, T>>>>)lessthan.Specialize<T>(), new ProjectedLessThanWeighted<T>(func), possible[0], possible[1], possible[2]);
      else
        return possible[0];
    }

    /// <summary>
    /// Wraps func in a ProjectedComparer and delegates to SeqCustom.median together with the
    /// points; unlike the other functions here, it makes no empty check of its own.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    public static T median<T>(global::Microsoft.FSharp.Core.FSharpFunc<T, double> func, global::System.Collections.Generic.IEnumerable<T> points) {
      return
        global::PointsLib.SeqCustom.median<T>(new ProjectedComparer<T>(func), points);
    }

    /// <summary>
    /// Per-pass state built by RandomPivotSelector: the random source plus that pass's candidate
    /// array and remaining count.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RandomPivotPredicate<TRandom, T> : global::Microsoft.FSharp.Core.FSharpFunc<T, bool> {
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public T[] possible;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int stillToChoose;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RandomPivotPredicate(TRandom ran, T[] possible, int stillToChoose) {
        RandomSource = ran;
        this.possible = possible;
        this.stillToChoose = stillToChoose;
      }

      public override bool Invoke(T candidate) {
        throw new global::System.NotSupportedException("Dynamic invocation of Next is not supported");
      }
    }

    /// <summary>
    /// A type function holding the random source; Specialize&lt;T&gt; creates the element-typed
    /// selector and passes itself as Parent, and the selector's loop reads RandomSource from that
    /// Parent.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RandomPivotFactory<TRandom> : global::Microsoft.FSharp.Core.FSharpTypeFunc {
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RandomPivotFactory(TRandom ran) {
        RandomSource = ran;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      public override object Specialize<T>() {
        return
          new RandomPivotSelector<TRandom, T>(RandomSource, this);
      }
    }

    /// <summary>
    /// A three-argument closure that gathers stillToChoose elements from possible and appends them
    /// after keepAccumulator. The loop keeps accumulator length plus stillToChoose equal to the
    /// original target, so a returned array always has exactly that many elements, with the
    /// earlier-accepted items first.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RandomPivotSelector<TRandom, T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T[], T[], int, T[]> {
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public RandomPivotFactory<TRandom> Parent;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RandomPivotSelector(TRandom ran, RandomPivotFactory<TRandom> parent) {
        RandomSource = ran;
        Parent = parent;
      }

      public override T[] Invoke(T[] possible, T[] keepAccumulator, int stillToChoose) {
        RandomPivotFactory<TRandom> env =
          this.Parent;

        // Checked only on entry; the loop itself preserves stillToChoose <= possible.Length,
        // because narrowing keeps more than stillToChoose candidates and accepting removes as many
        // candidates as it subtracts.
        if (stillToChoose > possible.Length)
          throw new global::System.ArgumentOutOfRangeException(nameof(stillToChoose), "Cannot choose more items than there are candidates.");

        // Trace with 10 candidates and a target of 3: a pass that keeps 5 narrows the candidates
        // to those 5. A pass that then keeps 1 accepts it, leaving 4 candidates and 2 to choose. A
        // pass that keeps exactly 2 returns the accepted 1 followed by those 2.
        while (true)
        {
          // A new predicate is built every pass so that it sees the current array and remaining
          // count; Array.partition returns the kept elements first and the rest second, each in
          // their original order.
          global::System.Tuple<T[], T[]> tuple =
            global::Microsoft.FSharp.Collections.ArrayModule.Partition<T>(new RandomPivotPredicate<TRandom, T>(env.RandomSource, possible, stillToChoose), possible);
          T[] rest = tuple.Item2;
          T[] chosen = tuple.Item1;

          // Exact hit: the kept elements complete the selection and are appended after the
          // accumulator.
          if (global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen) == stillToChoose)
            return
              global::Microsoft.FSharp.Collections.ArrayModule.Concat<T>(global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(keepAccumulator, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(chosen, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Empty)));

          // Too many kept: the rest are dropped and only the kept ones are partitioned again with
          // the same count, leaving the accumulator untouched.
          if (global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen) > stillToChoose)
          {
            T[] nextPossible = chosen;
            T[] nextAccumulator = keepAccumulator;
            int nextToChoose = stillToChoose;

            stillToChoose = nextToChoose;
            keepAccumulator = nextAccumulator;
            possible = nextPossible;
          }
          else
            {
            // Too few kept, including none: all of them are accepted, the loop continues on the
            // rejected ones, and the target drops by the number accepted. Because fewer than
            // stillToChoose were kept, the new target stays at least 1.
            T[] nextPossible = rest;
            T[] nextAccumulator = global::Microsoft.FSharp.Collections.ArrayModule.Concat<T>(global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(keepAccumulator, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(chosen, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Empty)));
            int nextToChoose =
              stillToChoose - global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen);

            stillToChoose = nextToChoose;
            keepAccumulator = nextAccumulator;
            possible = nextPossible;
          }
        }
      }
    }

    /// <summary>
    /// Predicate for one partition pass of WeightedPivotSelector; it ignores the candidate itself
    /// and decides from an integer drawn through next.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WeightedPivotPredicate<TRandom, T> : global::Microsoft.FSharp.Core.FSharpFunc<T, bool> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next;
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public T[] possible;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int stillToChoose;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WeightedPivotPredicate(global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next, TRandom ran, T[] possible, int stillToChoose) {
        this.next = next;
        RandomSource = ran;
        this.possible = possible;
        this.stillToChoose = stillToChoose;
      }

      /// <summary>
      /// Calls next ran with the current candidate count and keeps the candidate when the result is
      /// below stillToChoose; with 8 candidates and 2 to choose, results of 0 or 1 keep it. next is
      /// invoked once per candidate on every pass.
      /// </summary>
      public override bool Invoke(T candidate) {
        return
          global::Microsoft.FSharp.Core.FSharpFunc<TRandom, int>.InvokeFast<int>(next, RandomSource, possible.Length) < stillToChoose;
      }
    }

    /// <summary>
    /// Holds next and the random source; Specialize&lt;T&gt; builds a WeightedPivotSelector with
    /// both and passes itself as Parent.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WeightedPivotFactory<TRandom> : global::Microsoft.FSharp.Core.FSharpTypeFunc {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next;
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WeightedPivotFactory(global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next, TRandom ran) {
        this.next = next;
        RandomSource = ran;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      public override object Specialize<T>() {
        return
          new WeightedPivotSelector<TRandom, T>(next, RandomSource, this);
      }
    }

    /// <summary>
    /// The same gathering loop as RandomPivotSelector, with WeightedPivotPredicate deciding each
    /// pass; the loop reads next and RandomSource from Parent, which holds the values this selector
    /// was built with.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WeightedPivotSelector<TRandom, T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T[], T[], int, T[]> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next;
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public WeightedPivotFactory<TRandom> Parent;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WeightedPivotSelector(global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next, TRandom ran, WeightedPivotFactory<TRandom> parent) {
        this.next = next;
        RandomSource = ran;
        Parent = parent;
      }

      public override T[] Invoke(T[] possible, T[] keepAccumulator, int stillToChoose) {
        WeightedPivotFactory<TRandom> env =
          this.Parent;

        // Asking for more elements than there are candidates throws before any draw is made.
        if (stillToChoose > possible.Length)
          throw new global::System.ArgumentOutOfRangeException(nameof(stillToChoose), "Cannot choose more items than there are candidates.");

        while (true)
        {
          // The predicate is rebuilt with the current possible, so next is always given the size
          // of the array being partitioned.
          global::System.Tuple<T[], T[]> tuple =
            global::Microsoft.FSharp.Collections.ArrayModule.Partition<T>(new WeightedPivotPredicate<TRandom, T>(env.next, env.RandomSource, possible, stillToChoose), possible);
          T[] rest = tuple.Item2;
          T[] chosen = tuple.Item1;

          // When exactly stillToChoose candidates are kept, the selection is complete.
          if (global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen) == stillToChoose)
            return
              global::Microsoft.FSharp.Collections.ArrayModule.Concat<T>(global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(keepAccumulator, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(chosen, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Empty)));

          // Over-selection narrows the search to the kept subset and leaves both the target and
          // the accumulator unchanged.
          if (global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen) > stillToChoose)
          {
            T[] nextPossible = chosen;
            T[] nextAccumulator = keepAccumulator;
            int nextToChoose = stillToChoose;

            stillToChoose = nextToChoose;
            keepAccumulator = nextAccumulator;
            possible = nextPossible;
          }
          else
            {
            // Under-selection moves the kept items into the accumulator and searches the remainder
            // for the difference; for example, keeping 1 of 6 with 3 to choose continues on 5
            // candidates with 2 to choose.
            T[] nextPossible = rest;
            T[] nextAccumulator = global::Microsoft.FSharp.Collections.ArrayModule.Concat<T>(global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(keepAccumulator, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(chosen, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Empty)));
            int nextToChoose =
              stillToChoose - global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen);

            stillToChoose = nextToChoose;
            keepAccumulator = nextAccumulator;
            possible = nextPossible;
          }
        }
      }
    }

    /// <summary>
    /// A stateless type function; the single Instance is shared, and Specialize&lt;T&gt; yields the
    /// median-of-three closure for T.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MedianOfThreeFactory : global::Microsoft.FSharp.Core.FSharpTypeFunc {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MedianOfThreeFactory() {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      public override object Specialize<T>() {
        return
          new MedianOfThreeSelector<T>(this);
      }

      internal static readonly MedianOfThreeFactory Instance =
        new MedianOfThreeFactory();
    }

    [global::System.Serializable]
    internal sealed class MedianOfThreeSelector<T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, bool>>, T, T, T, T> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public MedianOfThreeFactory Parent;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MedianOfThreeSelector(MedianOfThreeFactory parent) {
        Parent = parent;
      }

      /// <summary>
      /// Returns first when it lies between the other two under lessthan, that is second &gt;=
      /// first &gt;= third or third &gt;= first &gt;= second, written as negated less-than tests.
      /// Otherwise it applies the same test to second, and failing that returns third. For
      /// projected values 1, 3, 2, both tests fail, so third (2) is returned; for 4, 4, 9, the
      /// second clause of the first test picks first, so ties go to the earlier argument.
      /// </summary>
      public override T Invoke(global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, bool>> lessthan, T first, T second, T third) {
        MedianOfThreeFactory env =
          this.Parent;

        // Each lessthan.Invoke(a).Invoke(b) means a < b. Up to eight comparisons are made, so func
        // may run up to sixteen times, and a NaN in first makes both of its comparisons false,
        // which means first is returned.
        return
          (!lessthan.Invoke(second).Invoke(first) && !lessthan.Invoke(first).Invoke(third)) || (!lessthan.Invoke(first).Invoke(second) && !lessthan.Invoke(third).Invoke(first)) ? first :
          (!lessthan.Invoke(first).Invoke(second) && !lessthan.Invoke(second).Invoke(third)) || (!lessthan.Invoke(second).Invoke(first) && !lessthan.Invoke(third).Invoke(second)) ? second :
          third;
      }
    }

    /// <summary>
    /// Per-pass state built by MedianRandomSelector: the random source plus the current candidates
    /// and the remaining count.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MedianRandomPredicate<TRandom, T> : global::Microsoft.FSharp.Core.FSharpFunc<T, bool> {
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public T[] possible;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int stillToChoose;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MedianRandomPredicate(TRandom ran, T[] possible, int stillToChoose) {
        RandomSource = ran;
        this.possible = possible;
        this.stillToChoose = stillToChoose;
      }

      public override bool Invoke(T candidate) {
        throw new global::System.NotSupportedException("Dynamic invocation of Next is not supported");
      }
    }

    /// <summary>
    /// Holds the random source for medianOfThree; Specialize&lt;T&gt; builds a MedianRandomSelector
    /// and passes itself as Parent.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MedianRandomFactory<TRandom> : global::Microsoft.FSharp.Core.FSharpTypeFunc {
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MedianRandomFactory(TRandom ran) {
        RandomSource = ran;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      public override object Specialize<T>() {
        return
          new MedianRandomSelector<TRandom, T>(RandomSource, this);
      }
    }

    /// <summary>
    /// A gathering loop of the same shape as RandomPivotSelector, called by medianOfThree with a
    /// target of 3 and only on arrays longer than three.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MedianRandomSelector<TRandom, T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T[], T[], int, T[]> {
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public MedianRandomFactory<TRandom> Parent;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MedianRandomSelector(TRandom ran, MedianRandomFactory<TRandom> parent) {
        RandomSource = ran;
        Parent = parent;
      }

      public override T[] Invoke(T[] possible, T[] keepAccumulator, int stillToChoose) {
        MedianRandomFactory<TRandom> env =
          this.Parent;

        // The caller only invokes this selector with more than three candidates and a target of 3,
        // so this guard does not fire on that path.
        if (stillToChoose > possible.Length)
          throw new global::System.ArgumentOutOfRangeException(nameof(stillToChoose), "Cannot choose more items than there are candidates.");

        while (true)
        {
          // A fresh predicate is built for each pass, with RandomSource read from Parent.
          global::System.Tuple<T[], T[]> tuple =
            global::Microsoft.FSharp.Collections.ArrayModule.Partition<T>(new MedianRandomPredicate<TRandom, T>(env.RandomSource, possible, stillToChoose), possible);
          T[] rest = tuple.Item2;
          T[] chosen = tuple.Item1;

          // A pass that keeps exactly the remaining count finishes the triple.
          if (global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen) == stillToChoose)
            return
              global::Microsoft.FSharp.Collections.ArrayModule.Concat<T>(global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(keepAccumulator, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(chosen, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Empty)));

          // Keeping more than needed restarts on the kept subset alone.
          if (global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen) > stillToChoose)
          {
            T[] nextPossible = chosen;
            T[] nextAccumulator = keepAccumulator;
            int nextToChoose = stillToChoose;

            stillToChoose = nextToChoose;
            keepAccumulator = nextAccumulator;
            possible = nextPossible;
          }
          else
            {
            // Keeping fewer than needed banks the kept items and shrinks both the candidate array
            // and the target by that number.
            T[] nextPossible = rest;
            T[] nextAccumulator = global::Microsoft.FSharp.Collections.ArrayModule.Concat<T>(global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(keepAccumulator, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(chosen, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Empty)));
            int nextToChoose =
              stillToChoose - global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen);

            stillToChoose = nextToChoose;
            keepAccumulator = nextAccumulator;
            possible = nextPossible;
          }
        }
      }
    }

    /// <summary>
    /// Orders two points by their func values with a strict &lt;, calling func once per argument on
    /// each comparison; equal values compare false in both directions.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProjectedLessThan<T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T, T, bool> {
      public global::Microsoft.FSharp.Core.FSharpFunc<T, double> func;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProjectedLessThan(global::Microsoft.FSharp.Core.FSharpFunc<T, double> func) {
        this.func = func;
      }

      public override bool Invoke(T first, T second) {
        return
          func.Invoke(first) < func.Invoke(second);
      }
    }

    /// <summary>
    /// A stateless type function for WeightedMedianOfThree; the shared Instance specializes to a
    /// WeightedMedianSelector.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WeightedMedianFactory : global::Microsoft.FSharp.Core.FSharpTypeFunc {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WeightedMedianFactory() {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      public override object Specialize<T>() {
        return
          new WeightedMedianSelector<T>(this);
      }

      internal static readonly WeightedMedianFactory Instance =
        new WeightedMedianFactory();
    }

    [global::System.Serializable]
    internal sealed class WeightedMedianSelector<T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, bool>>, T, T, T, T> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public WeightedMedianFactory Parent;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WeightedMedianSelector(WeightedMedianFactory parent) {
        Parent = parent;
      }

      /// <summary>
      /// Uses the same between-the-others test as MedianOfThreeSelector: for projected values 5, 2,
      /// 8, first satisfies 2 &lt;= 5 &lt;= 8 and is returned, and when no test passes the result
      /// is third.
      /// </summary>
      public override T Invoke(global::Microsoft.FSharp.Core.FSharpFunc<T, global::Microsoft.FSharp.Core.FSharpFunc<T, bool>> lessthan, T first, T second, T third) {
        WeightedMedianFactory env =
          this.Parent;

        return
          (!lessthan.Invoke(second).Invoke(first) && !lessthan.Invoke(first).Invoke(third)) || (!lessthan.Invoke(first).Invoke(second) && !lessthan.Invoke(third).Invoke(first)) ? first :
          (!lessthan.Invoke(first).Invoke(second) && !lessthan.Invoke(second).Invoke(third)) || (!lessthan.Invoke(second).Invoke(first) && !lessthan.Invoke(third).Invoke(second)) ? second :
          third;
      }
    }

    /// <summary>
    /// Predicate for one pass of WeightedMedianSpanSelector; it ignores the candidate and keeps it
    /// according to a draw through next.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WeightedMedianPredicate<TRandom, T> : global::Microsoft.FSharp.Core.FSharpFunc<T, bool> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next;
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public T[] possible;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int stillToChoose;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WeightedMedianPredicate(global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next, TRandom ran, T[] possible, int stillToChoose) {
        this.next = next;
        RandomSource = ran;
        this.possible = possible;
        this.stillToChoose = stillToChoose;
      }

      /// <summary>
      /// The candidate is kept when next ran, applied to the current candidate count, returns less
      /// than stillToChoose; with 10 candidates and 3 to choose, results of 0, 1 or 2 keep it.
      /// </summary>
      public override bool Invoke(T candidate) {
        return
          global::Microsoft.FSharp.Core.FSharpFunc<TRandom, int>.InvokeFast<int>(next, RandomSource, possible.Length) < stillToChoose;
      }
    }

    /// <summary>
    /// Holds next and the random source for WeightedMedianOfThree; Specialize&lt;T&gt; passes both
    /// to a WeightedMedianSpanSelector along with itself as Parent.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WeightedMedianSpecializer<TRandom> : global::Microsoft.FSharp.Core.FSharpTypeFunc {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next;
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WeightedMedianSpecializer(global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next, TRandom ran) {
        this.next = next;
        RandomSource = ran;
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      public override object Specialize<T>() {
        return
          new WeightedMedianSpanSelector<TRandom, T>(next, RandomSource, this);
      }
    }

    /// <summary>
    /// A gathering loop of the same shape as WeightedPivotSelector, using WeightedMedianPredicate,
    /// and called with a target of 3 on arrays of more than three points.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WeightedMedianSpanSelector<TRandom, T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T[], T[], int, T[]> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next;
      public TRandom RandomSource;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public WeightedMedianSpecializer<TRandom> Parent;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WeightedMedianSpanSelector(global::Microsoft.FSharp.Core.FSharpFunc<TRandom, global::Microsoft.FSharp.Core.FSharpFunc<int, int>> next, TRandom ran, WeightedMedianSpecializer<TRandom> parent) {
        this.next = next;
        RandomSource = ran;
        Parent = parent;
      }

      public override T[] Invoke(T[] possible, T[] keepAccumulator, int stillToChoose) {
        WeightedMedianSpecializer<TRandom> env =
          this.Parent;

        // The caller's length test keeps stillToChoose below possible.Length on entry, so this
        // guard does not fire on that path.
        if (stillToChoose > possible.Length)
          throw new global::System.ArgumentOutOfRangeException(nameof(stillToChoose), "Cannot choose more items than there are candidates.");

        while (true)
        {
          // next and RandomSource come from Parent, and the predicate captures this pass's array
          // so that its length is what next receives.
          global::System.Tuple<T[], T[]> tuple =
            global::Microsoft.FSharp.Collections.ArrayModule.Partition<T>(new WeightedMedianPredicate<TRandom, T>(env.next, env.RandomSource, possible, stillToChoose), possible);
          T[] rest = tuple.Item2;
          T[] chosen = tuple.Item1;

          // An exact count completes the selection, with the accumulator's items placed before the
          // new ones.
          if (global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen) == stillToChoose)
            return
              global::Microsoft.FSharp.Collections.ArrayModule.Concat<T>(global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(keepAccumulator, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(chosen, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Empty)));

          // An excess narrows the candidates to the kept items and keeps the same target.
          if (global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen) > stillToChoose)
          {
            T[] nextPossible = chosen;
            T[] nextAccumulator = keepAccumulator;
            int nextToChoose = stillToChoose;

            stillToChoose = nextToChoose;
            keepAccumulator = nextAccumulator;
            possible = nextPossible;
          }
          else
            {
            // A shortfall accepts the kept items and continues on the rejected ones; because the
            // accepted count is below the target, at least one element remains to choose.
            T[] nextPossible = rest;
            T[] nextAccumulator = global::Microsoft.FSharp.Collections.ArrayModule.Concat<T>(global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(keepAccumulator, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Cons(chosen, global::Microsoft.FSharp.Collections.FSharpList<T[]>.Empty)));
            int nextToChoose =
              stillToChoose - global::Microsoft.FSharp.Collections.ArrayModule.Length<T>(chosen);

            stillToChoose = nextToChoose;
            keepAccumulator = nextAccumulator;
            possible = nextPossible;
          }
        }
      }
    }

    /// <summary>
    /// The comparison used by WeightedMedianOfThree: a strict &lt; on func values, so equal
    /// projections are never less than one another.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProjectedLessThanWeighted<T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T, T, bool> {
      public global::Microsoft.FSharp.Core.FSharpFunc<T, double> func;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProjectedLessThanWeighted(global::Microsoft.FSharp.Core.FSharpFunc<T, double> func) {
        this.func = func;
      }

      public override bool Invoke(T first, T second) {
        return
          func.Invoke(first) < func.Invoke(second);
      }
    }

    /// <summary>
    /// Captures func; median wraps it in this type and passes the instance to SeqCustom.median.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProjectedComparer<T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T, T, bool> {
      public global::Microsoft.FSharp.Core.FSharpFunc<T, double> func;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProjectedComparer(global::Microsoft.FSharp.Core.FSharpFunc<T, double> func) {
        this.func = func;
      }
    }
  }
}
