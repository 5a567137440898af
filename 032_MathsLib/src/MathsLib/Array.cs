/*
 * Computes order and moment statistics over arrays: the median of the elements or of projected
 * keys, and the population mean, variance and standard deviation. The median methods reject an
 * empty array with InvalidOperationException and sort the data. They keep the middle one or two
 * items by truncating and then skipping, and pass them to a selector closure picked by whether the
 * count is odd or even. The moment methods map every element with Array.Parallel.map, sum the
 * results to get a mean, then sum the squared deviations from that mean and divide by the element
 * count. The lowercase variants find zero, addition, subtraction, power, division and square root
 * at run time through F# LanguagePrimitives, while the WithArithmetic variants take each operation
 * from the caller as a curried function, and the nested sealed FSharpFunc closures carry these
 * operations into the sort, selection and combine steps.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using static Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions;
using static Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicOperators;
using static Microsoft.FSharp.Core.Operators;
using static Microsoft.FSharp.Core.Operators.OperatorIntrinsics;

namespace MathsLib
{
  public static partial class Array
  {
    /// <summary>
    /// Returns the middle element under generic comparison of T. For an odd count the single middle
    /// item is returned as is; for an even count the two central items go to evenMedian. Example:
    /// {5, 1, 3} sorts to {1, 3, 5}, count 3, Truncate(2) gives {1, 3}, Skip(1) leaves {3}, so 3 is
    /// returned. For {4, 1, 3, 2}, sorted {1, 2, 3, 4}, Truncate(3) then Skip(1) leaves {2, 3} for
    /// evenMedian.
    /// </summary>
    public static T median<T>(T[] array)
    {
      // Selector for an even count; it receives a two-item sequence holding the lower and then the
      // upper middle value, in sorted order.
      FSharpFunc<IEnumerable<T>, T> evenMedian = SeqPassThroughFunction<T>.EmptySeqInstance;
      // Selector for an odd count; it receives a one-item sequence and returns that item
      // unchanged.
      FSharpFunc<IEnumerable<T>, T> oddMedian = HeadIdentityFunction<T>.HeadIdentityInstance;
      // An empty array has no middle, so it is rejected before any sorting, with the localised
      // message shared by every median method here.
      if (SeqModule.IsEmpty(array))
      {
        throw new System.InvalidOperationException(LocalisationLib.Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
      }
      else
      {
        // count / 2 below is integer division, so for count 7 it is 3 and for count 6 it is 3.
        int count = ArrayModule.Length(array);
        // Both branches cut the sorted data to count / 2 + 1 items and skip to the middle. An odd
        // count skips count / 2 and leaves one item; an even count skips count / 2 - 1 and leaves
        // two. Each branch sorts by the element itself, through its own identity closure.
        return count % 2 == 0
          ? evenMedian.Invoke(SeqModule.Skip<T>(count / 2 - 1, SeqModule.Truncate<T>(count / 2 + 1, SeqModule.SortBy<T, T>(SortKeyIdentityFunction<T>.SortKeyIdentityInstance, array))))
          : oddMedian.Invoke(SeqModule.Skip<T>(count / 2, SeqModule.Truncate<T>(count / 2 + 1, SeqModule.SortBy<T, T>(SortValueIdentityFunction<T>.SortValueIdentityInstance, array))));
      }
    }
    /// <summary>
    /// Sorts elements by the key medianFunc gives and returns a key of type N, not an element. For
    /// an odd count it is the key of the middle element, and for an even count the two central
    /// elements, in key order, go to a MedianByKeyFunction over the same projection. Example: three
    /// elements with keys 30, 10 and 20 sort into key order 10, 20, 30, and the result is 20.
    /// </summary>
    public static N medianBy<T, N>
      (FSharpFunc<T, N> medianFunc, T[] array)
    {
      // Both selector closures capture medianFunc, so the elements left after the skip can be
      // projected to N again.
      FSharpFunc<IEnumerable<T>, N> evenMedian = new MedianByKeyFunction<T, N>(medianFunc);
      FSharpFunc<IEnumerable<T>, N> oddMedian = new MedianByHeadFunction<T, N>(medianFunc);
      // Rejects an empty array before medianFunc is ever called.
      if (SeqModule.IsEmpty(array))
      {
        throw new System.InvalidOperationException(LocalisationLib.Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
      }
      else
      {
        // medianFunc is called for every element during the sort and, in the odd branch, again on
        // the chosen element, so it should give the same key for the same element each time.
        int count = ArrayModule.Length(array);
        // Example for an even count of 6: Truncate(4) keeps sorted positions 0 to 3 and Skip(2)
        // leaves positions 2 and 3, the two central elements.
        return count % 2 == 0
          ? evenMedian.Invoke(SeqModule.Skip<T>(count / 2 - 1, SeqModule.Truncate<T>(count / 2 + 1, SeqModule.SortBy<T, N>(medianFunc, array))))
          : oddMedian.Invoke(SeqModule.Skip<T>(count / 2, SeqModule.Truncate<T>(count / 2 + 1, SeqModule.SortBy<T, N>(medianFunc, array))));
      }
    }
    /// <summary>
    /// Same selection as medianBy, sorting by the key medianFunc gives, but the caller also
    /// supplies divideByInt, get_Zero and op_Addition for N as curried functions. Both selector
    /// closures store these three functions along with medianFunc. For an odd count the result is
    /// medianFunc applied to the middle element; for an even count the two central elements go to
    /// an AverageMedianByFunction.
    /// </summary>
    public static N MedianByWithAverage<T, N>
      (FSharpFunc<N, FSharpFunc<int, N>> divideByInt, FSharpFunc<Unit, N> get_Zero, FSharpFunc<N, FSharpFunc<N, N>> op_Addition, FSharpFunc<T, N> medianFunc, T[] array)
    {
      FSharpFunc<IEnumerable<T>, N> evenMedian = new AverageMedianByFunction<T, N>(divideByInt, get_Zero, op_Addition, medianFunc);
      FSharpFunc<IEnumerable<T>, N> oddMedian = new AverageMedianByHeadFunction<T, N>(divideByInt, get_Zero, op_Addition, medianFunc);
      // An empty array is rejected first, so the selectors always receive at least one element.
      if (SeqModule.IsEmpty(array))
      {
        throw new System.InvalidOperationException(LocalisationLib.Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
      }
      else
      {
        // The parity of count alone chooses the selector. For count 1 the odd branch truncates to
        // one item and skips none, so it returns medianFunc of the only element.
        int count = ArrayModule.Length(array);
        return count % 2 == 0
          ? evenMedian.Invoke(SeqModule.Skip<T>(count / 2 - 1, SeqModule.Truncate<T>(count / 2 + 1, SeqModule.SortBy<T, N>(medianFunc, array))))
          : oddMedian.Invoke(SeqModule.Skip<T>(count / 2, SeqModule.Truncate<T>(count / 2 + 1, SeqModule.SortBy<T, N>(medianFunc, array))));
      }
    }
    /// <summary>
    /// Median of the elements themselves, with the caller's divideByInt, get_Zero and op_Addition
    /// for T stored in the selector closures. Both branches sort by an identity key closure,
    /// AverageKeyFunction or AverageIdentityFunction, so the order is the generic comparison of T.
    /// The odd branch returns the middle element as is, and the even branch passes the two central
    /// elements to an AverageSeqFunction.
    /// </summary>
    public static T MedianWithAverage<T>
      (FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<Unit, T> get_Zero, FSharpFunc<T, FSharpFunc<T, T>> op_Addition, T[] array)
    {
      FSharpFunc<IEnumerable<T>, T> evenMedian = new AverageSeqFunction<T>(divideByInt, get_Zero, op_Addition);
      FSharpFunc<IEnumerable<T>, T> oddMedian = new AverageHeadFunction<T>(divideByInt, get_Zero, op_Addition);
      // The same localised InvalidOperationException as the other median methods marks an empty
      // input.
      if (SeqModule.IsEmpty(array))
      {
        throw new System.InvalidOperationException(LocalisationLib.Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
      }
      else
      {
        // Example: {9, 7} has count 2, so it takes the even branch. The sort gives {7, 9},
        // Truncate(2) keeps both and Skip(0) drops none, so the selector receives {7, 9}.
        int count = ArrayModule.Length(array);
        return count % 2 == 0
          ? evenMedian.Invoke(SeqModule.Skip<T>(count / 2 - 1, SeqModule.Truncate<T>(count / 2 + 1, SeqModule.SortBy<T, T>(new AverageKeyFunction<T>(divideByInt, get_Zero, op_Addition), array))))
          : oddMedian.Invoke(SeqModule.Skip<T>(count / 2, SeqModule.Truncate<T>(count / 2 + 1, SeqModule.SortBy<T, T>(new AverageIdentityFunction<T>(divideByInt, get_Zero, op_Addition), array))));
      }
    }
    /// <summary>
    /// Projects each element to S with varianceFunc and returns a tuple of the mean of the
    /// projections and their population variance, that is the squared deviations divided by n, not
    /// n - 1. Example with double projections {2, 4, 6}: sum 12, mean 4, squared deviations 4, 0
    /// and 4 summing to 8, variance 8 / 3 ≈ 2.667, result (4, 2.667).
    /// </summary>
    public static Tuple<S, N> meanAndVarianceBy<T, S, N>
      (FSharpFunc<T, S> varianceFunc, T[] array)
    {
      // Array.Parallel.map may call varianceFunc on several threads at once and in no set order,
      // so the projection should not rely on shared mutable state or on call order. The projection
      // runs before the checks below; for an empty array it is never called.
      S[] values = ArrayModule.Parallel.Map<T, S>(varianceFunc, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        // An empty array would make the mean a division by a zero count, so it is reported as an
        // ArgumentException naming the array parameter.
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        // The zero of S is found at run time, so S needs a zero value that F# can find
        // dynamically, as the primitive numeric types have.
        S sum = GenericZeroDynamic<S>();
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          // Checked addition: for an integral S an overflowing running sum throws
          // OverflowException instead of wrapping, for example two Int32 values of 2,000,000,000.
          sum = CheckedAdditionDynamic<S, S, S>(sum, values[i]);
        }
        int valueCount = values.Length;
        // The mean is the sum divided by the element count through DivideByIntDynamic, which is
        // resolved for S at run time; the empty check keeps the count at 1 or more.
        S mean = DivideByIntDynamic(sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          // Second pass: squared deviations are gathered in N, the type that subtracting the S
          // mean from an S value produces.
          N sumOfSquares = GenericZeroDynamic<N>();
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Each term is (value - mean) raised to 2.0 by PowDynamic and then added with overflow
            // checking. The deviations need the finished mean, which is why the values are read
            // twice.
            sumOfSquares = CheckedAdditionDynamic<N, N, N>(sumOfSquares, PowDynamic<N, double>(SubtractionDynamic<S, S, N>(values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // Dividing by n gives the population variance, so an array of one element has variance
          // zero: its only deviation is 0, and 0 / 1 = 0.
          return new Tuple<S, N>(mean, DivideByIntDynamic(sumOfSquares, deviationCount));
        }
      }
    }
    /// <summary>
    /// Same two passes as meanAndVarianceBy, but every arithmetic step is a caller function.
    /// get_Zero, op_Addition and divideByInt work on S; get_Zero4, op_Addition6, pow and
    /// divideByInt1 work on N; op_Subtraction takes two S values and gives an N. Whether the sums
    /// check for overflow depends on op_Addition and op_Addition6.
    /// </summary>
    public static Tuple<S, N> MeanAndVarianceByWithArithmetic<T, S, N>
      (FSharpFunc<S, FSharpFunc<int, S>> divideByInt,
       FSharpFunc<N, FSharpFunc<int, N>> divideByInt1,
       FSharpFunc<N, FSharpFunc<double, N>> pow,
       FSharpFunc<Unit, S> get_Zero,
       FSharpFunc<Unit, N> get_Zero4,
       FSharpFunc<S, FSharpFunc<S, S>> op_Addition,
       FSharpFunc<N, FSharpFunc<N, N>> op_Addition6,
       FSharpFunc<S, FSharpFunc<S, N>> op_Subtraction,
       FSharpFunc<T, S> varianceFunc,
       T[] array)
    {
      // The projection runs through Array.Parallel.map, so varianceFunc may run concurrently and
      // in no set order.
      S[] values = ArrayModule.Parallel.Map<T, S>(varianceFunc, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        // An empty array is rejected, so neither divideByInt nor divideByInt1 is ever given a
        // count of zero.
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        // get_Zero takes F# unit, which .NET represents as null, so Invoke(null) asks for the zero
        // of S.
        S sum = get_Zero.Invoke(null);
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          // InvokeFast applies the curried op_Addition to both arguments in one call. It takes a
          // direct two-argument path when the function object is an optimized two-argument
          // closure.
          sum = FSharpFunc<S, S>.InvokeFast(op_Addition, sum, values[i]);
        }
        int valueCount = values.Length;
        // divideByInt receives the sum and the element count, for example 12 and 3 for projections
        // {2, 4, 6}, giving 4.
        S mean = FSharpFunc<S, int>.InvokeFast(divideByInt, sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          // Starts the squared-deviation total at the caller's zero for N, requested with unit
          // (null) like the S zero above.
          N sumOfSquares = get_Zero4.Invoke(null);
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Each deviation goes through op_Subtraction into N, is raised to 2.0 by pow, and is
            // added to the running total with op_Addition6.
            sumOfSquares = FSharpFunc<N, N>.InvokeFast(op_Addition6, sumOfSquares, FSharpFunc<N, double>.InvokeFast(pow, FSharpFunc<S, S>.InvokeFast(op_Subtraction, values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // divideByInt1 divides by n, so the result is the population variance; squared
          // deviations of 8 over 3 values give 8 / 3.
          return new Tuple<S, N>(mean, FSharpFunc<N, int>.InvokeFast(divideByInt1, sumOfSquares, deviationCount));
        }
      }
    }
    /// <summary>
    /// Mean and population variance of the elements themselves; the mean keeps the type T, while
    /// the variance has type N, which must be what T minus T produces. It does the same work as
    /// meanAndVarianceBy with an identity projection.
    /// </summary>
    public static Tuple<T, N> meanAndVariance<T, N>
      (T[] array)
    {
      // Mapping through the cached identity closure gives a values array of the same length with
      // the same element values, and the rest of the method reads it in place of the input.
      T[] values = ArrayModule.Parallel.Map<T, T>(MeanAndVarianceIdentityFunction<T, N>.IdentityInstance, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        // An empty input is an ArgumentException here, unlike the median methods, which throw
        // InvalidOperationException.
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        T sum = GenericZeroDynamic<T>();
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          // The overflow-checked sum throws for integral T instead of wrapping around.
          sum = CheckedAdditionDynamic<T, T, T>(sum, values[i]);
        }
        int valueCount = values.Length;
        // The sum is divided by the element count through the run-time DivideByInt support of T.
        T mean = DivideByIntDynamic(sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = GenericZeroDynamic<N>();
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Example for {1, 2, 3, 4}: mean 2.5, squared deviations 2.25, 0.25, 0.25 and 2.25 sum
            // to 5, so the variance is 5 / 4 = 1.25.
            sumOfSquares = CheckedAdditionDynamic<N, N, N>(sumOfSquares, PowDynamic<N, double>(SubtractionDynamic<T, T, N>(values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // Returns the mean together with the sum of squares divided by the count, as a
          // System.Tuple.
          return new Tuple<T, N>(mean, DivideByIntDynamic(sumOfSquares, deviationCount));
        }
      }
    }
    /// <summary>
    /// Mean and population variance of the elements, with every arithmetic operation supplied by
    /// the caller as a curried function. T is summed and averaged, and the differences from the
    /// mean are produced in N by op_Subtraction, raised to 2.0 by pow and totalled with
    /// op_Addition6.
    /// </summary>
    public static Tuple<T, N> MeanAndVarianceWithArithmetic<T, N>
      (FSharpFunc<T, FSharpFunc<int, T>> divideByInt,
       FSharpFunc<N, FSharpFunc<int, N>> divideByInt1,
       FSharpFunc<N, FSharpFunc<double, N>> pow,
       FSharpFunc<Unit, T> get_Zero,
       FSharpFunc<Unit, N> get_Zero4,
       FSharpFunc<T, FSharpFunc<T, T>> op_Addition,
       FSharpFunc<N, FSharpFunc<N, N>> op_Addition6,
       FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction,
       T[] array)
    {
      // The mapping closure captures all eight operations but returns each element unchanged, so
      // values holds the inputs in their order.
      T[] values = ArrayModule.Parallel.Map<T, T>(new MeanAndVarianceKeyFunction<T, N>(divideByInt, divideByInt1, pow, get_Zero, get_Zero4, op_Addition, op_Addition6, op_Subtraction), array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        // Zero of T from the caller, requested with the unit value null.
        T sum = get_Zero.Invoke(null);
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          sum = FSharpFunc<T, T>.InvokeFast(op_Addition, sum, values[i]);
        }
        int valueCount = values.Length;
        // With ordinary double operations and input {1, 2, 3, 4}, divideByInt gives 10 / 4 = 2.5.
        T mean = FSharpFunc<T, int>.InvokeFast(divideByInt, sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = get_Zero4.Invoke(null);
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Deviation, square and add, all through caller functions, so rounding and overflow
            // follow whatever those functions do.
            sumOfSquares = FSharpFunc<N, N>.InvokeFast(op_Addition6, sumOfSquares, FSharpFunc<N, double>.InvokeFast(pow, FSharpFunc<T, T>.InvokeFast(op_Subtraction, values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // The variance is the squared-deviation total over the element count, through
          // divideByInt1.
          return new Tuple<T, N>(mean, FSharpFunc<N, int>.InvokeFast(divideByInt1, sumOfSquares, deviationCount));
        }
      }
    }
    /// <summary>
    /// Returns only the population variance of the elements. The mean is still computed, because
    /// the deviations need it, and combine then drops it.
    /// </summary>
    public static N variance<T, N>
      (T[] array)
    {
      // combine takes (mean, variance) and returns the variance, so this method can share the
      // mean-then-deviations steps of meanAndVariance.
      FSharpFunc<T, FSharpFunc<N, N>> combine = VarianceSecondArgFunction<T, N>.SecondArgInstance;
      // Identity projection from a cached closure; it keeps each element as is while going through
      // the same parallel map as the projecting variants.
      T[] values = ArrayModule.Parallel.Map<T, T>(VarianceIdentityFunction<T, N>.IdentityValueInstance, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        // First pass: the overflow-checked total of the elements, started from the run-time zero
        // of T.
        T sum = GenericZeroDynamic<T>();
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          sum = CheckedAdditionDynamic<T, T, T>(sum, values[i]);
        }
        int valueCount = values.Length;
        T mean = DivideByIntDynamic(sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = GenericZeroDynamic<N>();
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Example for {2, 4, 6}: mean 4, squared deviations 4, 0 and 4, total 8.
            sumOfSquares = CheckedAdditionDynamic<N, N, N>(sumOfSquares, PowDynamic<N, double>(SubtractionDynamic<T, T, N>(values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // InvokeFast hands the mean and the variance to combine in one two-argument call, since
          // VarianceSecondArgFunction derives from OptimizedClosures.FSharpFunc<T, N, N>; with the
          // example above the result is 8 / 3.
          return FSharpFunc<T, N>.InvokeFast(combine, mean, DivideByIntDynamic(sumOfSquares, deviationCount));
        }
      }
    }
    /// <summary>
    /// Population variance of the elements using caller arithmetic. The combine closure and the
    /// mapping closure each store all eight operations; combine returns its variance argument, and
    /// the mapping returns each element unchanged.
    /// </summary>
    public static N VarianceWithArithmetic<T, N>
      (FSharpFunc<T, FSharpFunc<int, T>> divideByInt,
       FSharpFunc<N, FSharpFunc<int, N>> divideByInt1,
       FSharpFunc<N, FSharpFunc<double, N>> pow,
       FSharpFunc<Unit, T> get_Zero,
       FSharpFunc<Unit, N> get_Zero4,
       FSharpFunc<T, FSharpFunc<T, T>> op_Addition,
       FSharpFunc<N, FSharpFunc<N, N>> op_Addition6,
       FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction,
       T[] array)
    {
      // combine is built from the same operations as the mapping closure, and its Invoke returns
      // the second argument, the variance.
      FSharpFunc<T, FSharpFunc<N, N>> combine = new VarianceWithArithmeticFunction<T, N>(divideByInt, divideByInt1, pow, get_Zero, get_Zero4, op_Addition, op_Addition6, op_Subtraction);
      // Mapping closure that returns each element unchanged; Array.Parallel.map may call it on
      // several threads.
      T[] values = ArrayModule.Parallel.Map<T, T>(new VarianceKeyWithArithmeticFunction<T, N>(divideByInt, divideByInt1, pow, get_Zero, get_Zero4, op_Addition, op_Addition6, op_Subtraction), array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        // The running total of T starts at the caller's zero, requested with unit.
        T sum = get_Zero.Invoke(null);
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          sum = FSharpFunc<T, T>.InvokeFast(op_Addition, sum, values[i]);
        }
        int valueCount = values.Length;
        // The mean comes from the caller's divideByInt, applied to the sum and the element count.
        T mean = FSharpFunc<T, int>.InvokeFast(divideByInt, sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = get_Zero4.Invoke(null);
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Each squared deviation is op_Subtraction into N, then pow with exponent 2.0, then
            // op_Addition6 into the total.
            sumOfSquares = FSharpFunc<N, N>.InvokeFast(op_Addition6, sumOfSquares, FSharpFunc<N, double>.InvokeFast(pow, FSharpFunc<T, T>.InvokeFast(op_Subtraction, values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // divideByInt1 divides the total by n, and combine discards the mean and returns that
          // quotient.
          return FSharpFunc<T, N>.InvokeFast(combine, mean, FSharpFunc<N, int>.InvokeFast(divideByInt1, sumOfSquares, deviationCount));
        }
      }
    }
    /// <summary>
    /// Population variance of the values varianceFunc gives; the mean is in S, and the squared
    /// deviations and the result are in N. Example: projections {10, 20} give mean 15, deviations
    /// -5 and 5, squares 25 and 25, variance 50 / 2 = 25.
    /// </summary>
    public static N varianceBy<T, S, N>
      (FSharpFunc<T, S> varianceFunc, T[] array)
    {
      // Cached combine closure that takes (mean, variance) and returns the variance.
      FSharpFunc<S, FSharpFunc<N, N>> combine = VarianceByValueFunction<S, N>.ValueSecondArgInstance;
      // The projection may run concurrently through Array.Parallel.map, once per element, in no
      // set order.
      S[] values = ArrayModule.Parallel.Map<T, S>(varianceFunc, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        S sum = GenericZeroDynamic<S>();
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          // Checked addition of projections; an integral S that overflows throws
          // OverflowException.
          sum = CheckedAdditionDynamic<S, S, S>(sum, values[i]);
        }
        int valueCount = values.Length;
        // The mean of the projections, from run-time division of S by the element count.
        S mean = DivideByIntDynamic(sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = GenericZeroDynamic<N>();
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Subtraction goes from S to N at run time, and the difference is squared through
            // PowDynamic with exponent 2.0.
            sumOfSquares = CheckedAdditionDynamic<N, N, N>(sumOfSquares, PowDynamic<N, double>(SubtractionDynamic<S, S, N>(values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // combine receives both the mean and the variance and passes back only the variance.
          return FSharpFunc<S, N>.InvokeFast(combine, mean, DivideByIntDynamic(sumOfSquares, deviationCount));
        }
      }
    }
    /// <summary>
    /// Population variance of projected values with caller arithmetic: divideByInt, get_Zero and
    /// op_Addition on S; divideByInt1, get_Zero4, op_Addition6 and pow on N; op_Subtraction from S
    /// to N. The combine closure stores these operations and returns its variance argument.
    /// </summary>
    public static N VarianceByWithArithmetic<T, S, N>
      (FSharpFunc<S, FSharpFunc<int, S>> divideByInt,
       FSharpFunc<N, FSharpFunc<int, N>> divideByInt1,
       FSharpFunc<N, FSharpFunc<double, N>> pow,
       FSharpFunc<Unit, S> get_Zero,
       FSharpFunc<Unit, N> get_Zero4,
       FSharpFunc<S, FSharpFunc<S, S>> op_Addition,
       FSharpFunc<N, FSharpFunc<N, N>> op_Addition6,
       FSharpFunc<S, FSharpFunc<S, N>> op_Subtraction,
       FSharpFunc<T, S> varianceFunc,
       T[] array)
    {
      // Built from the same eight operations; its Invoke returns the variance and ignores the
      // mean.
      FSharpFunc<S, FSharpFunc<N, N>> combine = new VarianceByWithArithmeticFunction<S, N>(divideByInt, divideByInt1, pow, get_Zero, get_Zero4, op_Addition, op_Addition6, op_Subtraction);
      // varianceFunc is applied through Array.Parallel.map before any of the checks, so it can run
      // on several threads.
      S[] values = ArrayModule.Parallel.Map<T, S>(varianceFunc, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        // Sum of the projections starts at the caller's S zero.
        S sum = get_Zero.Invoke(null);
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          sum = FSharpFunc<S, S>.InvokeFast(op_Addition, sum, values[i]);
        }
        int valueCount = values.Length;
        // For projections {10, 20}, divideByInt(30, 2) gives 15.
        S mean = FSharpFunc<S, int>.InvokeFast(divideByInt, sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = get_Zero4.Invoke(null);
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Deviations from 15 are -5 and 5; pow squares each to 25 and op_Addition6 gives 50.
            sumOfSquares = FSharpFunc<N, N>.InvokeFast(op_Addition6, sumOfSquares, FSharpFunc<N, double>.InvokeFast(pow, FSharpFunc<S, S>.InvokeFast(op_Subtraction, values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // divideByInt1(50, 2) gives 25, which combine returns as the result.
          return FSharpFunc<S, N>.InvokeFast(combine, mean, FSharpFunc<N, int>.InvokeFast(divideByInt1, sumOfSquares, deviationCount));
        }
      }
    }
    /// <summary>
    /// Population standard deviation of the projected values: the variance as in varianceBy, then
    /// SqrtDynamic from N to R. Example: projections {2, 4, 4, 4, 5, 5, 7, 9}: mean 5, deviations
    /// -3, -1, -1, -1, 0, 0, 2 and 4, squares summing to 32, variance 32 / 8 = 4, result 2.
    /// </summary>
    public static R standardDeviationBy<T, S, N, R>
      (FSharpFunc<T, S> sdFunc, T[] array)
    {
      // Cached combine closure that returns its variance argument; the square root is taken
      // afterwards, in this method.
      FSharpFunc<S, FSharpFunc<N, N>> combine = StandardDeviationByValueFunction<S, N, R>.StandardDeviationSecondArgInstance;
      // The projection runs through Array.Parallel.map, which may call sdFunc concurrently.
      S[] values = ArrayModule.Parallel.Map<T, S>(sdFunc, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        S sum = GenericZeroDynamic<S>();
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          // Checked addition, so an integral S overflow throws instead of producing a wrong mean.
          sum = CheckedAdditionDynamic<S, S, S>(sum, values[i]);
        }
        int valueCount = values.Length;
        // Mean of the projections, 40 / 8 = 5 for the example above.
        S mean = DivideByIntDynamic(sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = GenericZeroDynamic<N>();
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Squared deviation of each projection from the mean, added with overflow checking in
            // N.
            sumOfSquares = CheckedAdditionDynamic<N, N, N>(sumOfSquares, PowDynamic<N, double>(SubtractionDynamic<S, S, N>(values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // The square root is applied after combine returns the variance, so R is the type that
          // the F# square root gives for N, such as double for double input.
          return SqrtDynamic<N, R>(FSharpFunc<S, N>.InvokeFast(combine, mean, DivideByIntDynamic(sumOfSquares, deviationCount)));
        }
      }
    }
    /// <summary>
    /// Standard deviation of projected values with caller arithmetic, including sqrt from N to R.
    /// The sum, mean and squared deviations follow VarianceByWithArithmetic, then sqrt is applied
    /// once to the variance.
    /// </summary>
    public static R StandardDeviationByWithArithmetic<T, S, N, R>
      (FSharpFunc<S, FSharpFunc<int, S>> divideByInt,
       FSharpFunc<N, FSharpFunc<int, N>> divideByInt1,
       FSharpFunc<N, FSharpFunc<double, N>> pow,
       FSharpFunc<N, R> sqrt,
       FSharpFunc<Unit, S> get_Zero,
       FSharpFunc<Unit, N> get_Zero5,
       FSharpFunc<S, FSharpFunc<S, S>> op_Addition,
       FSharpFunc<N, FSharpFunc<N, N>> op_Addition7,
       FSharpFunc<S, FSharpFunc<S, N>> op_Subtraction,
       FSharpFunc<T, S> sdFunc,
       T[] array)
    {
      // combine stores the nine operations, including sqrt, and returns its variance argument; the
      // square root is taken by this method, not by combine.
      FSharpFunc<S, FSharpFunc<N, N>> combine = new StandardDeviationByWithArithmeticFunction<S, N, R>(divideByInt, divideByInt1, pow, sqrt, get_Zero, get_Zero5, op_Addition, op_Addition7, op_Subtraction);
      // Each element is projected by sdFunc through Array.Parallel.map, possibly in parallel.
      S[] values = ArrayModule.Parallel.Map<T, S>(sdFunc, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        // S total starts at get_Zero(), with unit passed as null.
        S sum = get_Zero.Invoke(null);
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          sum = FSharpFunc<S, S>.InvokeFast(op_Addition, sum, values[i]);
        }
        int valueCount = values.Length;
        // The mean is divideByInt of the total and the count; the empty check keeps the count at 1
        // or more.
        S mean = FSharpFunc<S, int>.InvokeFast(divideByInt, sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          // The N total of squared deviations starts at get_Zero5().
          N sumOfSquares = get_Zero5.Invoke(null);
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Each projection minus the mean, raised to 2.0 by pow, added with op_Addition7.
            sumOfSquares = FSharpFunc<N, N>.InvokeFast(op_Addition7, sumOfSquares, FSharpFunc<N, double>.InvokeFast(pow, FSharpFunc<S, S>.InvokeFast(op_Subtraction, values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // sqrt is the caller's square root from N to R, applied once to the variance that
          // combine returns; for a variance of 4 with ordinary doubles the result is 2.
          return sqrt.Invoke(FSharpFunc<S, N>.InvokeFast(combine, mean, FSharpFunc<N, int>.InvokeFast(divideByInt1, sumOfSquares, deviationCount)));
        }
      }
    }
    /// <summary>
    /// Population standard deviation of the elements themselves, with T for the mean, N for the
    /// squared deviations and R for the root, each operation resolved at run time.
    /// </summary>
    public static R standardDeviation<T, N, R>
      (T[] array)
    {
      // Cached combine closure keyed by T, N and R; it gives back the variance for the square root
      // below.
      FSharpFunc<T, FSharpFunc<N, N>> combine = StandardDeviationSecondArgFunction<T, N, R>.StandardDeviationValueInstance;
      // Identity mapping through a cached closure, so values matches the input element for
      // element.
      T[] values = ArrayModule.Parallel.Map<T, T>(StandardDeviationIdentityFunction<T, N, R>.StandardDeviationKeyInstance, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        T sum = GenericZeroDynamic<T>();
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          // Overflow-checked total of the elements.
          sum = CheckedAdditionDynamic<T, T, T>(sum, values[i]);
        }
        int valueCount = values.Length;
        // Mean of T: the total divided by the element count through run-time DivideByInt.
        T mean = DivideByIntDynamic(sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = GenericZeroDynamic<N>();
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Example for {1, 3}: mean 2, squared deviations 1 and 1, total 2.
            sumOfSquares = CheckedAdditionDynamic<N, N, N>(sumOfSquares, PowDynamic<N, double>(SubtractionDynamic<T, T, N>(values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // Variance 2 / 2 = 1, and SqrtDynamic gives 1 as an R.
          return SqrtDynamic<N, R>(FSharpFunc<T, N>.InvokeFast(combine, mean, DivideByIntDynamic(sumOfSquares, deviationCount)));
        }
      }
    }
    /// <summary>
    /// Population standard deviation of the elements with caller arithmetic and a caller sqrt. The
    /// mapping closure returns each element unchanged, and the combine closure returns the variance
    /// for sqrt.
    /// </summary>
    public static R StandardDeviationWithArithmetic<T, N, R>
      (FSharpFunc<T, FSharpFunc<int, T>> divideByInt,
       FSharpFunc<N, FSharpFunc<int, N>> divideByInt1,
       FSharpFunc<N, FSharpFunc<double, N>> pow,
       FSharpFunc<N, R> sqrt,
       FSharpFunc<Unit, T> get_Zero,
       FSharpFunc<Unit, N> get_Zero5,
       FSharpFunc<T, FSharpFunc<T, T>> op_Addition,
       FSharpFunc<N, FSharpFunc<N, N>> op_Addition7,
       FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction,
       T[] array)
    {
      // combine holds all nine operations and passes back its variance argument.
      FSharpFunc<T, FSharpFunc<N, N>> combine = new StandardDeviationWithArithmeticFunction<T, N, R>(divideByInt, divideByInt1, pow, sqrt, get_Zero, get_Zero5, op_Addition, op_Addition7, op_Subtraction);
      // Identity mapping closure built from the same operations; Array.Parallel.map may call it on
      // several threads.
      T[] values = ArrayModule.Parallel.Map<T, T>(new StandardDeviationKeyWithArithmeticFunction<T, N, R>(divideByInt, divideByInt1, pow, sqrt, get_Zero, get_Zero5, op_Addition, op_Addition7, op_Subtraction), array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        // The sum of T starts at the caller's zero.
        T sum = get_Zero.Invoke(null);
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          sum = FSharpFunc<T, T>.InvokeFast(op_Addition, sum, values[i]);
        }
        int valueCount = values.Length;
        // divideByInt of the total and the element count gives the mean.
        T mean = FSharpFunc<T, int>.InvokeFast(divideByInt, sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = get_Zero5.Invoke(null);
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Squared deviations built entirely from caller functions, from op_Subtraction to
            // op_Addition7.
            sumOfSquares = FSharpFunc<N, N>.InvokeFast(op_Addition7, sumOfSquares, FSharpFunc<N, double>.InvokeFast(pow, FSharpFunc<T, T>.InvokeFast(op_Subtraction, values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // The caller's sqrt is applied once to the variance that combine passes through.
          return sqrt.Invoke(FSharpFunc<T, N>.InvokeFast(combine, mean, FSharpFunc<N, int>.InvokeFast(divideByInt1, sumOfSquares, deviationCount)));
        }
      }
    }
    /// <summary>
    /// Mean of the elements paired with their population standard deviation. No combine closure is
    /// used here: the variance is kept in a local before its square root. Example: {1, 3} gives
    /// mean 2, squared deviations 1 and 1, variance 1, result (2, 1).
    /// </summary>
    public static Tuple<T, R> meanAndStandardDeviation<T, N, R>
      (T[] array)
    {
      // Identity mapping through a cached closure; values has the same elements as the input, in
      // order.
      T[] values = ArrayModule.Parallel.Map<T, T>(MeanAndStandardDeviationIdentityFunction<T, N, R>.MeanAndStandardDeviationInstance, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        // An empty input gives an ArgumentException naming the array parameter.
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        T sum = GenericZeroDynamic<T>();
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          // The element total is overflow-checked for integral T.
          sum = CheckedAdditionDynamic<T, T, T>(sum, values[i]);
        }
        int valueCount = values.Length;
        // The mean stays in T, because the tuple returns it as is.
        T mean = DivideByIntDynamic(sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = GenericZeroDynamic<N>();
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Squared deviations are totalled in N with run-time subtraction, power and checked
            // addition.
            sumOfSquares = CheckedAdditionDynamic<N, N, N>(sumOfSquares, PowDynamic<N, double>(SubtractionDynamic<T, T, N>(values[i], mean), 2d));
          }
          // Variance divided by n; for {1, 3} this is 2 / 2 = 1.
          N variance = DivideByIntDynamic(sumOfSquares, values.Length);
          // The tuple holds the mean in T and the square root of the variance in R.
          return new Tuple<T, R>(mean, SqrtDynamic<N, R>(variance));
        }
      }
    }
    /// <summary>
    /// Mean and population standard deviation of the elements with caller arithmetic. The variance
    /// is computed into a local and passed once to the caller's sqrt.
    /// </summary>
    public static Tuple<T, R> MeanAndStandardDeviationWithArithmetic<T, N, R>
      (FSharpFunc<T, FSharpFunc<int, T>> divideByInt,
       FSharpFunc<N, FSharpFunc<int, N>> divideByInt1,
       FSharpFunc<N, FSharpFunc<double, N>> pow,
       FSharpFunc<N, R> sqrt,
       FSharpFunc<Unit, T> get_Zero,
       FSharpFunc<Unit, N> get_Zero5,
       FSharpFunc<T, FSharpFunc<T, T>> op_Addition,
       FSharpFunc<N, FSharpFunc<N, N>> op_Addition7,
       FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction,
       T[] array)
    {
      // The mapping closure stores the nine operations and returns each element unchanged; it may
      // run on several threads.
      T[] values = ArrayModule.Parallel.Map<T, T>(new MeanAndStandardDeviationKeyFunction<T, N, R>(divideByInt, divideByInt1, pow, sqrt, get_Zero, get_Zero5, op_Addition, op_Addition7, op_Subtraction), array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        // The caller's zero of T, requested with unit.
        T sum = get_Zero.Invoke(null);
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          sum = FSharpFunc<T, T>.InvokeFast(op_Addition, sum, values[i]);
        }
        int valueCount = values.Length;
        // The mean is the caller's divideByInt applied to the total and the count.
        T mean = FSharpFunc<T, int>.InvokeFast(divideByInt, sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = get_Zero5.Invoke(null);
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Each squared deviation uses op_Subtraction, pow with exponent 2.0 and op_Addition7.
            sumOfSquares = FSharpFunc<N, N>.InvokeFast(op_Addition7, sumOfSquares, FSharpFunc<N, double>.InvokeFast(pow, FSharpFunc<T, T>.InvokeFast(op_Subtraction, values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // Population variance: the total divided by the element count through divideByInt1.
          N variance = FSharpFunc<N, int>.InvokeFast(divideByInt1, sumOfSquares, deviationCount);
          // Returns the mean as a T alongside sqrt of the variance as an R.
          return new Tuple<T, R>(mean, sqrt.Invoke(variance));
        }
      }
    }
    /// <summary>
    /// Mean of the projections paired with their population standard deviation, with every
    /// operation resolved at run time. Example: projections {2, 4, 4, 4, 5, 5, 7, 9} give mean 5
    /// and variance 4, so the result is (5, 2).
    /// </summary>
    public static Tuple<S, R> meanAndStandardDeviationBy<T, S, N, R>
      (FSharpFunc<T, S> sdFunc, T[] array)
    {
      // sdFunc is applied through Array.Parallel.map, possibly concurrently, before the null and
      // empty checks.
      S[] values = ArrayModule.Parallel.Map<T, S>(sdFunc, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        S sum = GenericZeroDynamic<S>();
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          // Checked addition of the projected values.
          sum = CheckedAdditionDynamic<S, S, S>(sum, values[i]);
        }
        int valueCount = values.Length;
        // The mean of the projections in S, which is also the first item of the result.
        S mean = DivideByIntDynamic(sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = GenericZeroDynamic<N>();
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Deviations from the mean are taken into N, squared and added with overflow checking.
            sumOfSquares = CheckedAdditionDynamic<N, N, N>(sumOfSquares, PowDynamic<N, double>(SubtractionDynamic<S, S, N>(values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // The squared-deviation total divided by n gives the population variance.
          N variance = DivideByIntDynamic(sumOfSquares, deviationCount);
          // SqrtDynamic turns the N variance into R for the second item of the tuple.
          return new Tuple<S, R>(mean, SqrtDynamic<N, R>(variance));
        }
      }
    }
    /// <summary>
    /// Mean and population standard deviation of projected values, with all arithmetic and the
    /// square root supplied by the caller. It follows the same order as meanAndStandardDeviationBy:
    /// project, sum, divide, sum the squared deviations, divide, then take the root.
    /// </summary>
    public static Tuple<S, R> MeanAndStandardDeviationByWithArithmetic<T, S, N, R>
      (FSharpFunc<S, FSharpFunc<int, S>> divideByInt,
       FSharpFunc<N, FSharpFunc<int, N>> divideByInt1,
       FSharpFunc<N, FSharpFunc<double, N>> pow,
       FSharpFunc<N, R> sqrt,
       FSharpFunc<Unit, S> get_Zero,
       FSharpFunc<Unit, N> get_Zero5,
       FSharpFunc<S, FSharpFunc<S, S>> op_Addition,
       FSharpFunc<N, FSharpFunc<N, N>> op_Addition7,
       FSharpFunc<S, FSharpFunc<S, N>> op_Subtraction,
       FSharpFunc<T, S> sdFunc,
       T[] array)
    {
      // The caller's projection runs through Array.Parallel.map, so it may run concurrently.
      S[] values = ArrayModule.Parallel.Map<T, S>(sdFunc, array);
      if (values == null)
      {
        throw new System.ArgumentNullException("array");
      }
      else if (values.Length == 0)
      {
        throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
      }
      else
      {
        // The S total starts at the caller's zero.
        S sum = get_Zero.Invoke(null);
        for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
        {
          sum = FSharpFunc<S, S>.InvokeFast(op_Addition, sum, values[i]);
        }
        int valueCount = values.Length;
        // The mean is divideByInt of the total and the element count.
        S mean = FSharpFunc<S, int>.InvokeFast(divideByInt, sum, valueCount);
        if (values == null)
        {
          throw new System.ArgumentNullException("array");
        }
        else if (values.Length == 0)
        {
          throw new System.ArgumentException((ErrorStrings.InputArrayEmptyString), "array");
        }
        else
        {
          N sumOfSquares = get_Zero5.Invoke(null);
          for (int i = 0, lastIndex = values.Length - 1; i <= lastIndex; i++)
          {
            // Deviation into N, raised to 2.0 by pow, added with op_Addition7.
            sumOfSquares = FSharpFunc<N, N>.InvokeFast(op_Addition7, sumOfSquares, FSharpFunc<N, double>.InvokeFast(pow, FSharpFunc<S, S>.InvokeFast(op_Subtraction, values[i], mean), 2d));
          }
          int deviationCount = values.Length;
          // divideByInt1 divides the total by n, giving the population variance.
          N variance = FSharpFunc<N, int>.InvokeFast(divideByInt1, sumOfSquares, deviationCount);
          // The tuple holds the mean and the caller's sqrt of the variance.
          return new Tuple<S, R>(mean, sqrt.Invoke(variance));
        }
      }
    }

    internal sealed partial class MedianByKeyFunction<T, N> : FSharpFunc<IEnumerable<T>, N>
    {
      /// <summary>
      /// Key projection from medianBy; this closure is the even-count selector and receives the two
      /// central elements in key order.
      /// </summary>
      public FSharpFunc<T, N> medianFunc;
      /// <summary>
      /// Keeps the projection given by medianBy.
      /// </summary>
      internal MedianByKeyFunction(FSharpFunc<T, N> medianFunc)
      {
        this.medianFunc = medianFunc;
      }
    }
    /// <summary>
    /// Odd-count selector for medianBy: it receives the one-item sequence left after truncating and
    /// skipping, and returns that element's key.
    /// </summary>
    internal sealed class MedianByHeadFunction<T, N> : FSharpFunc<IEnumerable<T>, N>
    {
      /// <summary>
      /// The projection medianBy sorted with, so the key returned matches the sort order.
      /// </summary>
      public FSharpFunc<T, N> medianFunc;
      internal MedianByHeadFunction(FSharpFunc<T, N> medianFunc)
      {
        this.medianFunc = medianFunc;
      }
      /// <summary>
      /// The input holds exactly one element in the odd branch; its key is returned.
      /// </summary>
      public override N Invoke(IEnumerable<T> x)
      {
        // Seq.head takes that only element before it is projected with medianFunc.
        return medianFunc.Invoke(SeqModule.Head(x));
      }
    }
    internal sealed partial class AverageMedianByFunction<T, N> : FSharpFunc<IEnumerable<T>, N>
    {
      /// <summary>
      /// Division operation for N from MedianByWithAverage; this closure is the even-count selector
      /// and receives the two central elements.
      /// </summary>
      public FSharpFunc<N, FSharpFunc<int, N>> divideByInt;
      /// <summary>
      /// The caller's zero for N, stored with the other operations.
      /// </summary>
      public FSharpFunc<Unit, N> get_Zero;
      /// <summary>
      /// The caller's addition for N.
      /// </summary>
      public FSharpFunc<N, FSharpFunc<N, N>> op_Addition;
      /// <summary>
      /// The same projection MedianByWithAverage sorted with, so the selected elements arrive in
      /// key order.
      /// </summary>
      public FSharpFunc<T, N> medianFunc;
      internal AverageMedianByFunction(FSharpFunc<N, FSharpFunc<int, N>> divideByInt, FSharpFunc<Unit, N> get_Zero, FSharpFunc<N, FSharpFunc<N, N>> op_Addition, FSharpFunc<T, N> medianFunc)
      {
        this.divideByInt = divideByInt;
        this.get_Zero = get_Zero;
        this.op_Addition = op_Addition;
        this.medianFunc = medianFunc;
      }
    }
    /// <summary>
    /// Odd-count selector for MedianByWithAverage; it stores the same four functions as the even
    /// selector and returns the key of the single middle element.
    /// </summary>
    internal sealed class AverageMedianByHeadFunction<T, N> : FSharpFunc<IEnumerable<T>, N>
    {
      public FSharpFunc<N, FSharpFunc<int, N>> divideByInt;
      public FSharpFunc<Unit, N> get_Zero;
      public FSharpFunc<N, FSharpFunc<N, N>> op_Addition;
      public FSharpFunc<T, N> medianFunc;
      internal AverageMedianByHeadFunction(FSharpFunc<N, FSharpFunc<int, N>> divideByInt, FSharpFunc<Unit, N> get_Zero, FSharpFunc<N, FSharpFunc<N, N>> op_Addition, FSharpFunc<T, N> medianFunc)
      {
        this.divideByInt = divideByInt;
        this.get_Zero = get_Zero;
        this.op_Addition = op_Addition;
        this.medianFunc = medianFunc;
      }
      /// <summary>
      /// Receives the one-item sequence from the odd branch.
      /// </summary>
      public override N Invoke(IEnumerable<T> x)
      {
        // The key of the middle element, through medianFunc.
        return medianFunc.Invoke(SeqModule.Head(x));
      }
    }
    internal sealed partial class SeqPassThroughFunction<T> : FSharpFunc<IEnumerable<T>, T>
    {
      /// <summary>
      /// Even-count selector of median; it holds no state.
      /// </summary>
      internal SeqPassThroughFunction()
      {
      }
      /// <summary>
      /// Shared instance per T, created when the closed generic type is first used and reused by
      /// every median call for that T.
      /// </summary>
      internal static readonly SeqPassThroughFunction<T> EmptySeqInstance = new SeqPassThroughFunction<T>();
    }
    /// <summary>
    /// Odd-count selector of median: it returns the single element left after truncating and
    /// skipping, unchanged.
    /// </summary>
    internal sealed class HeadIdentityFunction<T> : FSharpFunc<IEnumerable<T>, T>
    {
      internal HeadIdentityFunction()
      {
      }
      /// <summary>
      /// The input is the one-item middle sequence of the odd branch.
      /// </summary>
      public override T Invoke(IEnumerable<T> x)
      {
        return Operators.Identity<T>(SeqModule.Head(x));
      }
      /// <summary>
      /// Cached instance, so median needs no new closure for the odd case.
      /// </summary>
      internal static readonly HeadIdentityFunction<T> HeadIdentityInstance = new HeadIdentityFunction<T>();
    }
    /// <summary>
    /// Sort key for median's even branch: the element itself, so Seq.sortBy orders by generic
    /// comparison of T.
    /// </summary>
    internal sealed class SortKeyIdentityFunction<T> : FSharpFunc<T, T>
    {
      internal SortKeyIdentityFunction()
      {
      }
      /// <summary>
      /// Returns the element unchanged as its own key.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
      /// <summary>
      /// Cached instance shared by every median call for a given T.
      /// </summary>
      internal static readonly SortKeyIdentityFunction<T> SortKeyIdentityInstance = new SortKeyIdentityFunction<T>();
    }
    /// <summary>
    /// Sort key for median's odd branch; like the even-branch key, it returns the element itself.
    /// </summary>
    internal sealed class SortValueIdentityFunction<T> : FSharpFunc<T, T>
    {
      internal SortValueIdentityFunction()
      {
      }
      /// <summary>
      /// The key is the element unchanged.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
      /// <summary>
      /// Cached instance per T.
      /// </summary>
      internal static readonly SortValueIdentityFunction<T> SortValueIdentityInstance = new SortValueIdentityFunction<T>();
    }
    internal sealed partial class AverageSeqFunction<T> : FSharpFunc<IEnumerable<T>, T>
    {
      /// <summary>
      /// Caller's division for T, stored for the even-count selector of MedianWithAverage, which
      /// receives the lower and upper middle elements.
      /// </summary>
      public FSharpFunc<T, FSharpFunc<int, T>> divideByInt;
      /// <summary>
      /// The caller's zero for T.
      /// </summary>
      public FSharpFunc<Unit, T> get_Zero;
      /// <summary>
      /// The caller's addition for T.
      /// </summary>
      public FSharpFunc<T, FSharpFunc<T, T>> op_Addition;
      internal AverageSeqFunction(FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<Unit, T> get_Zero, FSharpFunc<T, FSharpFunc<T, T>> op_Addition)
      {
        this.divideByInt = divideByInt;
        this.get_Zero = get_Zero;
        this.op_Addition = op_Addition;
      }
    }
    /// <summary>
    /// Odd-count selector of MedianWithAverage; it returns the single middle element as is while
    /// holding the caller's three operations.
    /// </summary>
    internal sealed class AverageHeadFunction<T> : FSharpFunc<IEnumerable<T>, T>
    {
      public FSharpFunc<T, FSharpFunc<int, T>> divideByInt;
      public FSharpFunc<Unit, T> get_Zero;
      public FSharpFunc<T, FSharpFunc<T, T>> op_Addition;
      internal AverageHeadFunction(FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<Unit, T> get_Zero, FSharpFunc<T, FSharpFunc<T, T>> op_Addition)
      {
        this.divideByInt = divideByInt;
        this.get_Zero = get_Zero;
        this.op_Addition = op_Addition;
      }
      /// <summary>
      /// The input is the one-item sequence left after the skip.
      /// </summary>
      public override T Invoke(IEnumerable<T> x)
      {
        // Seq.head yields that middle element.
        return Operators.Identity<T>(SeqModule.Head(x));
      }
    }
    /// <summary>
    /// Identity sort key for MedianWithAverage's even branch; it carries the caller's operations
    /// but orders by generic comparison of T.
    /// </summary>
    internal sealed class AverageKeyFunction<T> : FSharpFunc<T, T>
    {
      public FSharpFunc<T, FSharpFunc<int, T>> divideByInt;
      public FSharpFunc<Unit, T> get_Zero;
      public FSharpFunc<T, FSharpFunc<T, T>> op_Addition;
      internal AverageKeyFunction(FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<Unit, T> get_Zero, FSharpFunc<T, FSharpFunc<T, T>> op_Addition)
      {
        this.divideByInt = divideByInt;
        this.get_Zero = get_Zero;
        this.op_Addition = op_Addition;
      }
      /// <summary>
      /// Each element is its own sort key.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
    }
    /// <summary>
    /// Identity sort key for MedianWithAverage's odd branch, holding the same three caller
    /// operations.
    /// </summary>
    internal sealed class AverageIdentityFunction<T> : FSharpFunc<T, T>
    {
      public FSharpFunc<T, FSharpFunc<int, T>> divideByInt;
      public FSharpFunc<Unit, T> get_Zero;
      public FSharpFunc<T, FSharpFunc<T, T>> op_Addition;
      internal AverageIdentityFunction(FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<Unit, T> get_Zero, FSharpFunc<T, FSharpFunc<T, T>> op_Addition)
      {
        this.divideByInt = divideByInt;
        this.get_Zero = get_Zero;
        this.op_Addition = op_Addition;
      }
      /// <summary>
      /// Each element is its own sort key.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
    }
    /// <summary>
    /// Identity mapping used by meanAndVariance; being generic in N as well, one cached instance
    /// exists for each (T, N) pair.
    /// </summary>
    internal sealed class MeanAndVarianceIdentityFunction<T, N> : FSharpFunc<T, T>
    {
      internal MeanAndVarianceIdentityFunction()
      {
      }
      /// <summary>
      /// Returns each element unchanged for the parallel map.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
      /// <summary>
      /// Cached instance, so meanAndVariance reuses one mapping closure per (T, N).
      /// </summary>
      internal static readonly MeanAndVarianceIdentityFunction<T, N> IdentityInstance = new MeanAndVarianceIdentityFunction<T, N>();
    }
    /// <summary>
    /// Identity mapping for MeanAndVarianceWithArithmetic that also holds the caller's eight
    /// operations.
    /// </summary>
    internal sealed class MeanAndVarianceKeyFunction<T, N> : FSharpFunc<T, T>
    {
      /// <summary>
      /// Division of T by an int, as passed to MeanAndVarianceWithArithmetic.
      /// </summary>
      public FSharpFunc<T, FSharpFunc<int, T>> divideByInt;
      /// <summary>
      /// Division of N by an int; the 0 suffix tells the N operations apart from the T ones.
      /// </summary>
      public FSharpFunc<N, FSharpFunc<int, N>> divideByInt0;
      /// <summary>
      /// The caller's power function on N with a double exponent.
      /// </summary>
      public FSharpFunc<N, FSharpFunc<double, N>> pow;
      public FSharpFunc<Unit, T> get_Zero;
      public FSharpFunc<Unit, N> get_Zero0;
      public FSharpFunc<T, FSharpFunc<T, T>> op_Addition;
      public FSharpFunc<N, FSharpFunc<N, N>> op_Addition0;
      /// <summary>
      /// Subtraction from two T values into N.
      /// </summary>
      public FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction;
      internal MeanAndVarianceKeyFunction(FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<N, FSharpFunc<int, N>> divideByInt0, FSharpFunc<N, FSharpFunc<double, N>> pow, FSharpFunc<Unit, T> get_Zero, FSharpFunc<Unit, N> get_Zero0, FSharpFunc<T, FSharpFunc<T, T>> op_Addition, FSharpFunc<N, FSharpFunc<N, N>> op_Addition0, FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction)
      {
        this.divideByInt = divideByInt;
        this.divideByInt0 = divideByInt0;
        this.pow = pow;
        this.get_Zero = get_Zero;
        this.get_Zero0 = get_Zero0;
        this.op_Addition = op_Addition;
        this.op_Addition0 = op_Addition0;
        this.op_Subtraction = op_Subtraction;
      }
      /// <summary>
      /// Returns each element unchanged, so the mapped values equal the input.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
    }
    /// <summary>
    /// Two-argument combine for variance: given (mean, variance) it returns the variance, so the
    /// mean computed along the way is dropped.
    /// </summary>
    internal sealed class VarianceSecondArgFunction<T, N> : OptimizedClosures.FSharpFunc<T, N, N>
    {
      internal VarianceSecondArgFunction()
      {
      }
      /// <summary>
      /// The mean parameter is not used in the result.
      /// </summary>
      public override N Invoke(T mean, N variance)
      {
        return variance;
      }
      /// <summary>
      /// Shared instance per (T, N), so each variance call reuses it.
      /// </summary>
      internal static readonly VarianceSecondArgFunction<T, N> SecondArgInstance = new VarianceSecondArgFunction<T, N>();
    }
    /// <summary>
    /// Identity mapping used by variance before the two passes.
    /// </summary>
    internal sealed class VarianceIdentityFunction<T, N> : FSharpFunc<T, T>
    {
      internal VarianceIdentityFunction()
      {
      }
      /// <summary>
      /// The element passes through unchanged.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
      /// <summary>
      /// Cached instance per (T, N).
      /// </summary>
      internal static readonly VarianceIdentityFunction<T, N> IdentityValueInstance = new VarianceIdentityFunction<T, N>();
    }
    /// <summary>
    /// Combine closure for VarianceWithArithmetic; it stores the caller's eight operations and
    /// returns the variance it is given.
    /// </summary>
    internal sealed class VarianceWithArithmeticFunction<T, N> : OptimizedClosures.FSharpFunc<T, N, N>
    {
      public FSharpFunc<T, FSharpFunc<int, T>> divideByInt;
      public FSharpFunc<N, FSharpFunc<int, N>> divideByInt0;
      public FSharpFunc<N, FSharpFunc<double, N>> pow;
      public FSharpFunc<Unit, T> get_Zero;
      public FSharpFunc<Unit, N> get_Zero0;
      public FSharpFunc<T, FSharpFunc<T, T>> op_Addition;
      public FSharpFunc<N, FSharpFunc<N, N>> op_Addition0;
      public FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction;
      internal VarianceWithArithmeticFunction(FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<N, FSharpFunc<int, N>> divideByInt0, FSharpFunc<N, FSharpFunc<double, N>> pow, FSharpFunc<Unit, T> get_Zero, FSharpFunc<Unit, N> get_Zero0, FSharpFunc<T, FSharpFunc<T, T>> op_Addition, FSharpFunc<N, FSharpFunc<N, N>> op_Addition0, FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction)
      {
        this.divideByInt = divideByInt;
        this.divideByInt0 = divideByInt0;
        this.pow = pow;
        this.get_Zero = get_Zero;
        this.get_Zero0 = get_Zero0;
        this.op_Addition = op_Addition;
        this.op_Addition0 = op_Addition0;
        this.op_Subtraction = op_Subtraction;
      }
      /// <summary>
      /// Returns the second argument, the variance, so the method's result is divideByInt1 of the
      /// squared-deviation total.
      /// </summary>
      public override N Invoke(T mean, N variance)
      {
        return variance;
      }
    }
    /// <summary>
    /// Mapping closure for VarianceWithArithmetic that returns each element unchanged while holding
    /// the same eight operations.
    /// </summary>
    internal sealed class VarianceKeyWithArithmeticFunction<T, N> : FSharpFunc<T, T>
    {
      public FSharpFunc<T, FSharpFunc<int, T>> divideByInt;
      public FSharpFunc<N, FSharpFunc<int, N>> divideByInt0;
      public FSharpFunc<N, FSharpFunc<double, N>> pow;
      public FSharpFunc<Unit, T> get_Zero;
      public FSharpFunc<Unit, N> get_Zero0;
      public FSharpFunc<T, FSharpFunc<T, T>> op_Addition;
      public FSharpFunc<N, FSharpFunc<N, N>> op_Addition0;
      public FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction;
      internal VarianceKeyWithArithmeticFunction(FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<N, FSharpFunc<int, N>> divideByInt0, FSharpFunc<N, FSharpFunc<double, N>> pow, FSharpFunc<Unit, T> get_Zero, FSharpFunc<Unit, N> get_Zero0, FSharpFunc<T, FSharpFunc<T, T>> op_Addition, FSharpFunc<N, FSharpFunc<N, N>> op_Addition0, FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction)
      {
        this.divideByInt = divideByInt;
        this.divideByInt0 = divideByInt0;
        this.pow = pow;
        this.get_Zero = get_Zero;
        this.get_Zero0 = get_Zero0;
        this.op_Addition = op_Addition;
        this.op_Addition0 = op_Addition0;
        this.op_Subtraction = op_Subtraction;
      }
      /// <summary>
      /// Identity, so values keeps the input elements in order.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
    }
    /// <summary>
    /// Combine for varianceBy, where the mean is of the projected type S; it returns the variance.
    /// </summary>
    internal sealed class VarianceByValueFunction<S, N> : OptimizedClosures.FSharpFunc<S, N, N>
    {
      internal VarianceByValueFunction()
      {
      }
      /// <summary>
      /// The S mean is ignored and the N variance is returned.
      /// </summary>
      public override N Invoke(S mean, N variance)
      {
        return variance;
      }
      /// <summary>
      /// Cached instance per (S, N).
      /// </summary>
      internal static readonly VarianceByValueFunction<S, N> ValueSecondArgInstance = new VarianceByValueFunction<S, N>();
    }
    /// <summary>
    /// Combine for VarianceByWithArithmetic; it holds the caller's S and N operations and returns
    /// the variance.
    /// </summary>
    internal sealed class VarianceByWithArithmeticFunction<S, N> : OptimizedClosures.FSharpFunc<S, N, N>
    {
      public FSharpFunc<S, FSharpFunc<int, S>> divideByInt;
      public FSharpFunc<N, FSharpFunc<int, N>> divideByInt0;
      public FSharpFunc<N, FSharpFunc<double, N>> pow;
      public FSharpFunc<Unit, S> get_Zero;
      public FSharpFunc<Unit, N> get_Zero0;
      public FSharpFunc<S, FSharpFunc<S, S>> op_Addition;
      public FSharpFunc<N, FSharpFunc<N, N>> op_Addition0;
      public FSharpFunc<S, FSharpFunc<S, N>> op_Subtraction;
      internal VarianceByWithArithmeticFunction(FSharpFunc<S, FSharpFunc<int, S>> divideByInt, FSharpFunc<N, FSharpFunc<int, N>> divideByInt0, FSharpFunc<N, FSharpFunc<double, N>> pow, FSharpFunc<Unit, S> get_Zero, FSharpFunc<Unit, N> get_Zero0, FSharpFunc<S, FSharpFunc<S, S>> op_Addition, FSharpFunc<N, FSharpFunc<N, N>> op_Addition0, FSharpFunc<S, FSharpFunc<S, N>> op_Subtraction)
      {
        this.divideByInt = divideByInt;
        this.divideByInt0 = divideByInt0;
        this.pow = pow;
        this.get_Zero = get_Zero;
        this.get_Zero0 = get_Zero0;
        this.op_Addition = op_Addition;
        this.op_Addition0 = op_Addition0;
        this.op_Subtraction = op_Subtraction;
      }
      /// <summary>
      /// Returns the variance, for example 25 for projections {10, 20}.
      /// </summary>
      public override N Invoke(S mean, N variance)
      {
        return variance;
      }
    }
    /// <summary>
    /// Combine for standardDeviationBy; it returns the variance, and the method then takes its
    /// square root with SqrtDynamic.
    /// </summary>
    internal sealed class StandardDeviationByValueFunction<S, N, R> : OptimizedClosures.FSharpFunc<S, N, N>
    {
      internal StandardDeviationByValueFunction()
      {
      }
      /// <summary>
      /// Passes the variance through so the square root can follow.
      /// </summary>
      public override N Invoke(S mean, N variance)
      {
        return variance;
      }
      /// <summary>
      /// Cached instance per (S, N, R).
      /// </summary>
      internal static readonly StandardDeviationByValueFunction<S, N, R> StandardDeviationSecondArgInstance = new StandardDeviationByValueFunction<S, N, R>();
    }
    /// <summary>
    /// Combine for StandardDeviationByWithArithmetic; it stores the nine caller operations,
    /// including sqrt, and returns the variance.
    /// </summary>
    internal sealed class StandardDeviationByWithArithmeticFunction<S, N, R> : OptimizedClosures.FSharpFunc<S, N, N>
    {
      public FSharpFunc<S, FSharpFunc<int, S>> divideByInt;
      public FSharpFunc<N, FSharpFunc<int, N>> divideByInt0;
      public FSharpFunc<N, FSharpFunc<double, N>> pow;
      /// <summary>
      /// The caller's square root from N to R; the method, not this closure, applies it after
      /// combine returns.
      /// </summary>
      public FSharpFunc<N, R> sqrt;
      public FSharpFunc<Unit, S> get_Zero;
      public FSharpFunc<Unit, N> get_Zero0;
      public FSharpFunc<S, FSharpFunc<S, S>> op_Addition;
      public FSharpFunc<N, FSharpFunc<N, N>> op_Addition0;
      public FSharpFunc<S, FSharpFunc<S, N>> op_Subtraction;
      internal StandardDeviationByWithArithmeticFunction(FSharpFunc<S, FSharpFunc<int, S>> divideByInt, FSharpFunc<N, FSharpFunc<int, N>> divideByInt0, FSharpFunc<N, FSharpFunc<double, N>> pow, FSharpFunc<N, R> sqrt, FSharpFunc<Unit, S> get_Zero, FSharpFunc<Unit, N> get_Zero0, FSharpFunc<S, FSharpFunc<S, S>> op_Addition, FSharpFunc<N, FSharpFunc<N, N>> op_Addition0, FSharpFunc<S, FSharpFunc<S, N>> op_Subtraction)
      {
        this.divideByInt = divideByInt;
        this.divideByInt0 = divideByInt0;
        this.pow = pow;
        this.sqrt = sqrt;
        this.get_Zero = get_Zero;
        this.get_Zero0 = get_Zero0;
        this.op_Addition = op_Addition;
        this.op_Addition0 = op_Addition0;
        this.op_Subtraction = op_Subtraction;
      }
      /// <summary>
      /// Returns the variance, for example 4 for projections {2, 4, 4, 4, 5, 5, 7, 9}.
      /// </summary>
      public override N Invoke(S mean, N variance)
      {
        return variance;
      }
    }
    /// <summary>
    /// Combine for standardDeviation; it returns the variance for the square root that follows.
    /// </summary>
    internal sealed class StandardDeviationSecondArgFunction<T, N, R> : OptimizedClosures.FSharpFunc<T, N, N>
    {
      internal StandardDeviationSecondArgFunction()
      {
      }
      /// <summary>
      /// The mean is dropped and the variance returned.
      /// </summary>
      public override N Invoke(T mean, N variance)
      {
        return variance;
      }
      /// <summary>
      /// Cached instance per (T, N, R).
      /// </summary>
      internal static readonly StandardDeviationSecondArgFunction<T, N, R> StandardDeviationValueInstance = new StandardDeviationSecondArgFunction<T, N, R>();
    }
    /// <summary>
    /// Identity mapping for standardDeviation.
    /// </summary>
    internal sealed class StandardDeviationIdentityFunction<T, N, R> : FSharpFunc<T, T>
    {
      internal StandardDeviationIdentityFunction()
      {
      }
      /// <summary>
      /// The element passes through unchanged.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
      /// <summary>
      /// Cached instance reused by every standardDeviation call for the same (T, N, R).
      /// </summary>
      internal static readonly StandardDeviationIdentityFunction<T, N, R> StandardDeviationKeyInstance = new StandardDeviationIdentityFunction<T, N, R>();
    }
    /// <summary>
    /// Combine for StandardDeviationWithArithmetic; it holds the nine caller operations and returns
    /// the variance.
    /// </summary>
    internal sealed class StandardDeviationWithArithmeticFunction<T, N, R> : OptimizedClosures.FSharpFunc<T, N, N>
    {
      public FSharpFunc<T, FSharpFunc<int, T>> divideByInt;
      public FSharpFunc<N, FSharpFunc<int, N>> divideByInt0;
      public FSharpFunc<N, FSharpFunc<double, N>> pow;
      public FSharpFunc<N, R> sqrt;
      public FSharpFunc<Unit, T> get_Zero;
      public FSharpFunc<Unit, N> get_Zero0;
      public FSharpFunc<T, FSharpFunc<T, T>> op_Addition;
      public FSharpFunc<N, FSharpFunc<N, N>> op_Addition0;
      public FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction;
      internal StandardDeviationWithArithmeticFunction(FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<N, FSharpFunc<int, N>> divideByInt0, FSharpFunc<N, FSharpFunc<double, N>> pow, FSharpFunc<N, R> sqrt, FSharpFunc<Unit, T> get_Zero, FSharpFunc<Unit, N> get_Zero0, FSharpFunc<T, FSharpFunc<T, T>> op_Addition, FSharpFunc<N, FSharpFunc<N, N>> op_Addition0, FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction)
      {
        this.divideByInt = divideByInt;
        this.divideByInt0 = divideByInt0;
        this.pow = pow;
        this.sqrt = sqrt;
        this.get_Zero = get_Zero;
        this.get_Zero0 = get_Zero0;
        this.op_Addition = op_Addition;
        this.op_Addition0 = op_Addition0;
        this.op_Subtraction = op_Subtraction;
      }
      /// <summary>
      /// Returns the variance argument, which the method then passes to sqrt.
      /// </summary>
      public override N Invoke(T mean, N variance)
      {
        return variance;
      }
    }
    /// <summary>
    /// Identity mapping for StandardDeviationWithArithmetic, holding the same nine caller
    /// operations.
    /// </summary>
    internal sealed class StandardDeviationKeyWithArithmeticFunction<T, N, R> : FSharpFunc<T, T>
    {
      public FSharpFunc<T, FSharpFunc<int, T>> divideByInt;
      public FSharpFunc<N, FSharpFunc<int, N>> divideByInt0;
      public FSharpFunc<N, FSharpFunc<double, N>> pow;
      public FSharpFunc<N, R> sqrt;
      public FSharpFunc<Unit, T> get_Zero;
      public FSharpFunc<Unit, N> get_Zero0;
      public FSharpFunc<T, FSharpFunc<T, T>> op_Addition;
      public FSharpFunc<N, FSharpFunc<N, N>> op_Addition0;
      public FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction;
      internal StandardDeviationKeyWithArithmeticFunction(FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<N, FSharpFunc<int, N>> divideByInt0, FSharpFunc<N, FSharpFunc<double, N>> pow, FSharpFunc<N, R> sqrt, FSharpFunc<Unit, T> get_Zero, FSharpFunc<Unit, N> get_Zero0, FSharpFunc<T, FSharpFunc<T, T>> op_Addition, FSharpFunc<N, FSharpFunc<N, N>> op_Addition0, FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction)
      {
        this.divideByInt = divideByInt;
        this.divideByInt0 = divideByInt0;
        this.pow = pow;
        this.sqrt = sqrt;
        this.get_Zero = get_Zero;
        this.get_Zero0 = get_Zero0;
        this.op_Addition = op_Addition;
        this.op_Addition0 = op_Addition0;
        this.op_Subtraction = op_Subtraction;
      }
      /// <summary>
      /// The element passes through unchanged into the parallel map result.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
    }
    /// <summary>
    /// Identity mapping for meanAndStandardDeviation.
    /// </summary>
    internal sealed class MeanAndStandardDeviationIdentityFunction<T, N, R> : FSharpFunc<T, T>
    {
      internal MeanAndStandardDeviationIdentityFunction()
      {
      }
      /// <summary>
      /// The element passes through unchanged.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
      /// <summary>
      /// Cached instance per (T, N, R).
      /// </summary>
      internal static readonly MeanAndStandardDeviationIdentityFunction<T, N, R> MeanAndStandardDeviationInstance = new MeanAndStandardDeviationIdentityFunction<T, N, R>();
    }
    /// <summary>
    /// Identity mapping for MeanAndStandardDeviationWithArithmetic, holding the caller's nine
    /// operations.
    /// </summary>
    internal sealed class MeanAndStandardDeviationKeyFunction<T, N, R> : FSharpFunc<T, T>
    {
      public FSharpFunc<T, FSharpFunc<int, T>> divideByInt;
      public FSharpFunc<N, FSharpFunc<int, N>> divideByInt0;
      public FSharpFunc<N, FSharpFunc<double, N>> pow;
      public FSharpFunc<N, R> sqrt;
      public FSharpFunc<Unit, T> get_Zero;
      public FSharpFunc<Unit, N> get_Zero0;
      public FSharpFunc<T, FSharpFunc<T, T>> op_Addition;
      public FSharpFunc<N, FSharpFunc<N, N>> op_Addition0;
      public FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction;
      internal MeanAndStandardDeviationKeyFunction(FSharpFunc<T, FSharpFunc<int, T>> divideByInt, FSharpFunc<N, FSharpFunc<int, N>> divideByInt0, FSharpFunc<N, FSharpFunc<double, N>> pow, FSharpFunc<N, R> sqrt, FSharpFunc<Unit, T> get_Zero, FSharpFunc<Unit, N> get_Zero0, FSharpFunc<T, FSharpFunc<T, T>> op_Addition, FSharpFunc<N, FSharpFunc<N, N>> op_Addition0, FSharpFunc<T, FSharpFunc<T, N>> op_Subtraction)
      {
        this.divideByInt = divideByInt;
        this.divideByInt0 = divideByInt0;
        this.pow = pow;
        this.sqrt = sqrt;
        this.get_Zero = get_Zero;
        this.get_Zero0 = get_Zero0;
        this.op_Addition = op_Addition;
        this.op_Addition0 = op_Addition0;
        this.op_Subtraction = op_Subtraction;
      }
      /// <summary>
      /// Returns each element unchanged, so values equals the input in order.
      /// </summary>
      public override T Invoke(T x)
      {
        return Operators.Identity<T>(x);
      }
    }

    public static partial class Specialised
    {
      internal sealed partial class SpecialisedMedianByFunction<T, N> : FSharpFunc<IEnumerable<T>, N>
      {
        /// <summary>
        /// Key projection kept by this Specialised closure, which maps a sequence of T to an N.
        /// </summary>
        public FSharpFunc<T, N> medianFunc;
        internal SpecialisedMedianByFunction(FSharpFunc<T, N> medianFunc)
        {
          this.medianFunc = medianFunc;
        }
      }
      internal sealed partial class SpecialisedMedianByHeadFunction<T, N> : FSharpFunc<IEnumerable<T>, N>
      {
        /// <summary>
        /// Key projection kept by this Specialised closure, which maps a sequence of T to an N.
        /// </summary>
        public FSharpFunc<T, N> medianFunc;
        internal SpecialisedMedianByHeadFunction(FSharpFunc<T, N> medianFunc)
        {
          this.medianFunc = medianFunc;
        }
      }
      /// <summary>
      /// Identity closure in Specialised with a shared instance per T.
      /// </summary>
      internal sealed class SpecialisedIdentityFunction<T> : FSharpFunc<T, T>
      {
        internal SpecialisedIdentityFunction()
        {
        }
        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        public override T Invoke(T x)
        {
          return Operators.Identity<T>(x);
        }
        /// <summary>
        /// Cached instance per T.
        /// </summary>
        internal static readonly SpecialisedIdentityFunction<T> SpecialisedIdentityInstance = new SpecialisedIdentityFunction<T>();
      }
      /// <summary>
      /// Second identity closure in Specialised, with its own shared instance per T.
      /// </summary>
      internal sealed class SpecialisedIdentityValueFunction<T> : FSharpFunc<T, T>
      {
        internal SpecialisedIdentityValueFunction()
        {
        }
        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        public override T Invoke(T x)
        {
          return Operators.Identity<T>(x);
        }
        /// <summary>
        /// Cached instance per T.
        /// </summary>
        internal static readonly SpecialisedIdentityValueFunction<T> SpecialisedIdentityValueInstance = new SpecialisedIdentityValueFunction<T>();
      }
    }
  }
}
