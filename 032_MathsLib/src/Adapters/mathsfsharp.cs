/*
 * Provides F# function objects for a maths library: curried wrappers that pass doubles through to
 * an inner function, shared product, sum and difference operators, a sum-of-squares thunk over a
 * vector's components, and a generic hash folder. The Closures static constructor fills the
 * Vector3d unit and zero vectors, advancing Vector3d.StaticInitLevel after each one is stored.
 * Active patterns sort a value into positive, negative, zero or NaN. A config property reads and
 * writes a flag held in LibraryState, and two small types hold a tree node's fields and an eigen
 * decomposition.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using MathsLib;
using Microsoft.FSharp.Core;
using void_ = Microsoft.FSharp.Core.Unit;

namespace Adapters
{
  internal static class Closures
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Counter;
    /// <summary>
    /// Returns the one cached HashAccumulator&lt;T&gt; for this T, so repeated folds allocate
    /// nothing; calling it also triggers the Closures static constructor.
    /// </summary>
    internal static FSharpFunc<int, FSharpFunc<T, int>> HashFolder<T>()
    {
      return Closures.HashAccumulator<T>.SharedHash;
    }
    /// <summary>
    /// Each Volatile.Write runs only after its vector is assigned, so a reader that volatile-reads
    /// level 4 also sees xhat and yhat; the level climbs 3, 4, 5, 6 in the order xhat, yhat, zhat,
    /// zero.
    /// </summary>
    static Closures()
    {
      Vector3d.xhat = new Vector3d(1.0, 0.0, 0.0);
      Volatile.Write(ref Vector3d.StaticInitLevel, 3);
      Vector3d.yhat = new Vector3d(0.0, 1.0, 0.0);
      Volatile.Write(ref Vector3d.StaticInitLevel, 4);
      Vector3d.zhat = new Vector3d(0.0, 0.0, 1.0);
      Volatile.Write(ref Vector3d.StaticInitLevel, 5);
      Vector3d.zero = new Vector3d(0.0, 0.0, 0.0);
      Volatile.Write(ref Vector3d.StaticInitLevel, 6);
    }
    [Serializable]
    internal sealed class ToStringClosure : FSharpFunc<double, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<double, string> Inner;
      [DebuggerNonUserCode]
      internal ToStringClosure(FSharpFunc<double, string> inner) 
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Passes the value straight to the wrapped one-argument function and returns its string.
      /// </summary>
      public override string Invoke(double value)
      {
        return Inner.Invoke(value);
      }
    }
    [Serializable]
    internal sealed class ToStringPairClosure : FSharpFunc<double, FSharpFunc<double, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<double, FSharpFunc<double, string>> Inner;
      [DebuggerNonUserCode]
      internal ToStringPairClosure(FSharpFunc<double, FSharpFunc<double, string>> inner) 
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Applies the first double, then wraps the returned function in ToStringClosure; for f 1.0
      /// 2.0 the call runs Inner(1.0), and the wrapper then forwards 2.0 to that result.
      /// </summary>
      public override FSharpFunc<double, string> Invoke(double value)
      {
        FSharpFunc<double, string> next = Inner.Invoke(value);
        return new Closures.ToStringClosure(next);
      }
    }
    [Serializable]
    internal sealed class TripleDoubleClosure : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> Inner;
      [DebuggerNonUserCode]
      internal TripleDoubleClosure(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> inner) 
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Outermost of a three-level chain: each Invoke consumes one double and wraps the remainder
      /// one level down, so three applications reach the string produced by Inner.
      /// </summary>
      public override FSharpFunc<double, FSharpFunc<double, string>> Invoke(double value)
      {
        FSharpFunc<double, FSharpFunc<double, string>> next = Inner.Invoke(value);
        return new Closures.ToStringPairClosure(next);
      }
    }
    [Serializable]
    internal sealed class ToStringCurried : FSharpFunc<double, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<double, string> Inner;
      [DebuggerNonUserCode]
      internal ToStringCurried(FSharpFunc<double, string> inner) 
      {
        this.Inner = inner;
      }
      public override string Invoke(double value)
      {
        return Inner.Invoke(value);
      }
    }
    [Serializable]
    internal sealed class PartialApplyClosure : FSharpFunc<double, FSharpFunc<double, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<double, FSharpFunc<double, string>> Inner;
      [DebuggerNonUserCode]
      internal PartialApplyClosure(FSharpFunc<double, FSharpFunc<double, string>> inner) 
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Same two-step shape as ToStringPairClosure, but it wraps the partial result in
      /// ToStringCurried.
      /// </summary>
      public override FSharpFunc<double, string> Invoke(double value)
      {
        FSharpFunc<double, string> next = Inner.Invoke(value);
        return new Closures.ToStringCurried(next);
      }
    }
    [Serializable]
    internal sealed class SumOfSquaresFunc : FSharpFunc<void_, double>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public VectorNd @this;
      /// <summary>
      /// Reads the captured vector's components on each call; a null array throws
      /// ArgumentNullException naming "array". An empty array returns 0, and [3, 4] gives 9 + 16 =
      /// 25.
      /// </summary>
      public override double Invoke(void_ unitVar)
      {
        double[] components = this.@this.components;
        if (components == null)
        {
          throw new ArgumentNullException("array");
        }
        else
        {
          double sum = 0;
          int i = 0;
          for (; i < components.Length; i = i + 1)
          {
            sum = sum + System.Math.Pow(components[i], 2);
          }
          return sum;
        }
      }
    }
    [Serializable]
    internal sealed class ProductOperator : OptimizedClosures.FSharpFunc<double, double, double>
    {
      [DebuggerNonUserCode]
      internal ProductOperator() 
      {
      }
      /// <summary>
      /// Two-argument Invoke lets F# call the operator in one step without currying.
      /// </summary>
      public override double Invoke(double x, double y)
      {
        return x * y;
      }
      /// <summary>
      /// One shared instance per operator type, since the closure holds no state.
      /// </summary>
      internal static readonly Closures.ProductOperator SharedProduct = new Closures.ProductOperator();
    }
    [Serializable]
    internal sealed class ProductOperatorCopy : OptimizedClosures.FSharpFunc<double, double, double>
    {
      [DebuggerNonUserCode]
      internal ProductOperatorCopy() 
      {
      }
      public override double Invoke(double x, double y)
      {
        return x * y;
      }
      internal static readonly Closures.ProductOperatorCopy SharedProductCopy = new Closures.ProductOperatorCopy();
    }
    [Serializable]
    internal sealed class HashAccumulator<T> : OptimizedClosures.FSharpFunc<int, T, int>
    {
      [DebuggerNonUserCode]
      internal HashAccumulator() 
      {
      }
      /// <summary>
      /// Folds an element into a running hash: with accumulator 2 and element hash 7 the result is
      /// 2 * 104729 + 7 = 209465. In C#'s default unchecked context, large accumulators wrap around
      /// instead of throwing.
      /// </summary>
      public override int Invoke(int accumulator, T element)
      {
        int scaled = accumulator * 104729;
        return scaled + element.GetHashCode();
      }
      internal static readonly Closures.HashAccumulator<T> SharedHash = new Closures.HashAccumulator<T>();
    }
    [Serializable]
    internal sealed class AddOperator : OptimizedClosures.FSharpFunc<double, double, double>
    {
      [DebuggerNonUserCode]
      internal AddOperator() 
      {
      }
      public override double Invoke(double x, double y)
      {
        return x + y;
      }
      internal static readonly Closures.AddOperator SharedSum = new Closures.AddOperator();
    }
    [Serializable]
    internal sealed class SubtractOperator : OptimizedClosures.FSharpFunc<double, double, double>
    {
      [DebuggerNonUserCode]
      internal SubtractOperator() 
      {
      }
      public override double Invoke(double x, double y)
      {
        return x - y;
      }
      internal static readonly Closures.SubtractOperator SharedDifference = new Closures.SubtractOperator();
    }
  }
}
namespace MathsLib
{
  /// <summary>
  /// An F# active pattern for reals that classifies a value
  /// as positive, negative, zero, or NaN
  /// </summary>
  [AutoOpen]
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class MathsActivePatterns
  {
    /// <summary>
    /// Converts n to double at run time. NaN is tested first because every comparison with NaN is
    /// false, so a NaN value would otherwise fall through to the positive case. Choices are 1
    /// positive, 2 negative, 3 zero, 4 NaN; -0.0 equals 0 and counts as zero.
    /// </summary>
    [SpecialName]
    public static FSharpChoice<void_, void_, void_, void_> ClassifySign<T>(T n)
    {
      double d = LanguagePrimitives.ExplicitDynamic<T, double>(n);
      if ((!double.IsNaN(d)))
      {
        if ((d < 0))
        {
          return FSharpChoice<void_, void_, void_, void_>.NewChoice2Of4(null);
        }
        else
        {
          if ((d == 0))
          {
            return FSharpChoice<void_, void_, void_, void_>.NewChoice3Of4(null);
          }
          else
          {
            return FSharpChoice<void_, void_, void_, void_>.NewChoice1Of4(null);
          }
        }
      }
      else
      {
        return FSharpChoice<void_, void_, void_, void_>.NewChoice4Of4(null);
      }
    }
    /// <summary>
    /// Same four-way split as ClassifySign, but the caller supplies the conversion to double
    /// instead of relying on a run-time lookup.
    /// </summary>
    [SpecialName]
    public static FSharpChoice<void_, void_, void_, void_> ClassifySignBy<T>(FSharpFunc<T, double> op_Explicit, T n)
    {
      double d = op_Explicit.Invoke(n);
      if ((!double.IsNaN(d)))
      {
        if ((d < 0))
        {
          return FSharpChoice<void_, void_, void_, void_>.NewChoice2Of4(null);
        }
        else
        {
          if ((d == 0))
          {
            return FSharpChoice<void_, void_, void_, void_>.NewChoice3Of4(null);
          }
          else
          {
            return FSharpChoice<void_, void_, void_, void_>.NewChoice1Of4(null);
          }
        }
      }
      else
      {
        return FSharpChoice<void_, void_, void_, void_>.NewChoice4Of4(null);
      }
    }
  }
  /// <summary>
  /// Module storing settings controlling how the library run
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Module)]
  internal static class LibraryConfig
  {
    /// <summary>
    /// Whether the library has been initialised.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static bool isInitialised
    {
      // Reads the flag stored in LibraryState rather than a field of this module.
      get
      {
        return Adapters.LibraryState.Initialised;
      }
      // Writes through to LibraryState.Initialised, so both names always show the same value.
      set
      {
        Adapters.LibraryState.Initialised = value;
      }
    }
  }
}
namespace Adapters
{
  internal static class LibraryState
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static bool Initialised;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int InitialisationCount;
    /// <summary>
    /// Starts the library as not initialised before any read of Initialised.
    /// </summary>
    static LibraryState()
    {
      Initialised = false;
    }
  }
}
namespace MathsLib
{
  /// <summary>
  /// Tree node holding a value, an optional link to another node of the same type, and an integer
  /// rank.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  internal class MutableParentPointingTree<T>
  {
    internal T head;
    /// <summary>
    /// None means this node has no parent link.
    /// </summary>
    internal FSharpOption<MutableParentPointingTree<T>> parent;
    internal int rank;
  }

  /// <summary>Represent the real Eigenvalue decomposition of a matrix M. </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public partial class RealEigenDecomposition
  {
    /// <summary>
    /// Underlying decomposition that this public type wraps.
    /// </summary>
    internal EigenDecomposition evd;
  }
}
