using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
  // The Invoke halves of the median closures declared in Array.cs. Each even-count closure
  // receives the two middle elements in ascending order.
  public static partial class Array
  {
    internal sealed partial class MedianByKeyFunction<T, N>
    {
      /// <summary>Without arithmetic on N, the key of the lower middle item is the median.</summary>
      public override N Invoke(IEnumerable<T> x)
      {
        return medianFunc.Invoke(SeqModule.Head(x));
      }
    }

    internal sealed partial class AverageMedianByFunction<T, N>
    {
      /// <summary>The mean of the keys of the two middle items.</summary>
      public override N Invoke(IEnumerable<T> x)
      {
        N sum = get_Zero.Invoke(null);
        int count = 0;
        foreach (T item in x)
        {
          sum = FSharpFunc<N, N>.InvokeFast(op_Addition, sum, medianFunc.Invoke(item));
          count++;
        }
        return FSharpFunc<N, int>.InvokeFast(divideByInt, sum, count);
      }
    }

    internal sealed partial class SeqPassThroughFunction<T>
    {
      /// <summary>Without arithmetic on T, the lower middle element is the median.</summary>
      public override T Invoke(IEnumerable<T> x)
      {
        return SeqModule.Head(x);
      }
    }

    internal sealed partial class AverageSeqFunction<T>
    {
      /// <summary>The mean of the two middle elements.</summary>
      public override T Invoke(IEnumerable<T> x)
      {
        T sum = get_Zero.Invoke(null);
        int count = 0;
        foreach (T item in x)
        {
          sum = FSharpFunc<T, T>.InvokeFast(op_Addition, sum, item);
          count++;
        }
        return FSharpFunc<T, int>.InvokeFast(divideByInt, sum, count);
      }
    }

    public static partial class Specialised
    {
      internal sealed partial class SpecialisedMedianByFunction<T, N>
      {
        public override N Invoke(IEnumerable<T> x)
        {
          return medianFunc.Invoke(SeqModule.Head(x));
        }
      }

      internal sealed partial class SpecialisedMedianByHeadFunction<T, N>
      {
        public override N Invoke(IEnumerable<T> x)
        {
          return medianFunc.Invoke(SeqModule.Head(x));
        }
      }
    }
  }
}
