/*
 * Provides a two-argument compose invoker, a builder that merges two iteration results, and a
 * two-case pass/fail union with a builder whose Bind chains pass/fail steps. PassFail values are
 * made only through NewPass and NewFail and read through IsPass, IsFail, Tag and the case Item
 * properties. Comparison, hashing and equality look at the case first and only then at the carried
 * item. PassFailBuilder.Bind stops a chain at the first Fail and carries its error value forward,
 * while IterationBuilder.CombineWith folds the first values of two IterationResults with a
 * supplied function. Nothing here keeps shared state, and each case holds its item in a readonly
 * field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MathsLib;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static MathsLib.Iteration;
using Diagnostics = System.Diagnostics;

namespace PointsLib
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class Expressions
    {

        /// <summary>
        /// Combines two values with the given compose function.
        /// </summary>
        internal static a Compose<a>(FSharpFunc<a, FSharpFunc<a, a>> compose, a @this, a other)
    
    {
        // The argument order is fixed: @this goes first and other second, so for a non-commutative
        // compose such as subtraction the result is @this minus other.
        return FSharpFunc<a, a>.InvokeFast(compose, @this, other);
    }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public class IterationBuilder
  {
    /// <summary>
    /// Merges two iteration results. Only TimedOut and Converged carry values that get composed;
    /// any other case of either argument passes a result through unchanged. The outcome's case and
    /// second value always come from it2, and its first value is compose(it2's first value, it1's
    /// first value). For example, with compose = (+), it1 = TimedOut(3, x) and it2 = Converged(4,
    /// y), the result is Converged(7, y).
    /// </summary>
    public IterationResult<a, b, c> CombineWith<a, b, c>(FSharpFunc<a, FSharpFunc<a, a>> compose, IterationResult<a, b, c> it1, IterationResult<a, b, c> it2)
    {
      if (it1 is IterationResult<a, b, c>.TimedOut timedOut1)
      {
        if (it2 is IterationResult<a, b, c>.TimedOut timedOut2)
          return IterationResult<a, b, c>.NewTimedOut(FSharpFunc<a, a>.InvokeFast(compose, timedOut2.Item1, timedOut1.Item1), timedOut2.Item2);
        if (it2 is IterationResult<a, b, c>.Converged converged2)
          return IterationResult<a, b, c>.NewConverged(FSharpFunc<a, a>.InvokeFast(compose, converged2.Item1, timedOut1.Item1), converged2.Item2);
        // it2 is neither TimedOut nor Converged, so the TimedOut it1 comes back as is.
        return it1;
      }
      if (it1 is IterationResult<a, b, c>.Converged converged1)
      {
        // This is the same rule as the TimedOut branch: the case and second value come from it2,
        // and the first values are composed with it2's first.
        if (it2 is IterationResult<a, b, c>.TimedOut timedOut2)
          return IterationResult<a, b, c>.NewTimedOut(FSharpFunc<a, a>.InvokeFast(compose, timedOut2.Item1, converged1.Item1), timedOut2.Item2);
        if (it2 is IterationResult<a, b, c>.Converged converged2)
          return IterationResult<a, b, c>.NewConverged(FSharpFunc<a, a>.InvokeFast(compose, converged2.Item1, converged1.Item1), converged2.Item2);
        // it2 is neither TimedOut nor Converged, so it1 is returned unchanged.
        return it1;
      }
      // it1 is neither TimedOut nor Converged, so it2 is returned without being inspected or
      // composed.
      return it2;
    }
  }

  [Serializable]
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  [Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public abstract class PassFail<a, b> : System.IEquatable<Expressions.PassFail<a, b>>, System.Collections.IStructuralEquatable, IComparable<Expressions.PassFail<a, b>>, System.IComparable, System.Collections.IStructuralComparable
  {
    [Diagnostics.DebuggerNonUserCode]
    internal PassFail()
    {
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    [Diagnostics.DebuggerNonUserCode]
    public static Expressions.PassFail<a, b> NewPass(a item)
    {
      return new Expressions.PassFail<a, b>.Pass(item);
    }

    [Diagnostics.DebuggerNonUserCode]
    [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsPass
    {
      [Diagnostics.DebuggerNonUserCode] get
      {
        return this is Expressions.PassFail<a, b>.Pass;
      }
    }

    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    [Diagnostics.DebuggerNonUserCode]
    public static Expressions.PassFail<a, b> NewFail(b item)
    {
      return new Expressions.PassFail<a, b>.Fail(item);
    }

    [Diagnostics.DebuggerNonUserCode]
    [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsFail
    {
      [Diagnostics.DebuggerNonUserCode] get
      {
        return this is Expressions.PassFail<a, b>.Fail;
      }
    }

    [Diagnostics.DebuggerNonUserCode]
    [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag
    {
      [Diagnostics.DebuggerNonUserCode] get
      {
        // Pass has tag 0 and Fail has tag 1. The comparison methods use these numbers to order the
        // cases.
        return this is Expressions.PassFail<a, b>.Fail ? 1 : 0;
      }
    }

    [CompilerGenerated]
    [Diagnostics.DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      // Backs the DebuggerDisplay attribute with F#'s %+0.8A structured formatting, which keeps
      // debugger text short.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Expressions.PassFail<a, b>, string>>(new PrintfFormat<FSharpFunc<Expressions.PassFail<a, b>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
      // Formats with %+A, so both the case name and the item appear in the text.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Expressions.PassFail<a, b>, string>>(new PrintfFormat<FSharpFunc<Expressions.PassFail<a, b>, string>, Unit, string, string, Expressions.PassFail<a, b>>("%+A")).Invoke(this);
    }

    public int CompareTo(Expressions.PassFail<a, b> obj)
    {
      // The null cases follow a fixed rule: null sorts below any non-null value, and two nulls
      // compare equal.
      if (this != null)
      {
        if (obj != null)
        {
          int thisTag = this is Expressions.PassFail<a, b>.Fail ? 1 : 0;
          bool objIsFail = obj is Expressions.PassFail<a, b>.Fail;
          int objTag = objIsFail ? 1 : 0;
          if (thisTag == objTag)
          {
            if (this is Expressions.PassFail<a, b>.Pass)
            {
              Expressions.PassFail<a, b>.Pass thisPass = (Expressions.PassFail<a, b>.Pass) this;
              Expressions.PassFail<a, b>.Pass objPass = (Expressions.PassFail<a, b>.Pass) obj;
              System.Collections.IComparer genericComparer = LanguagePrimitives.GenericComparer;
              a thisPassItem = thisPass.item;
              a objPassItem = objPass.item;
              // Same-case items are compared with F#'s generic comparison through the default
              // generic comparer.
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(genericComparer, thisPassItem, objPassItem);
            }
            Expressions.PassFail<a, b>.Fail thisFail = (Expressions.PassFail<a, b>.Fail) this;
            Expressions.PassFail<a, b>.Fail objFail = (Expressions.PassFail<a, b>.Fail) obj;
            System.Collections.IComparer genericComparer1 = LanguagePrimitives.GenericComparer;
            b thisFailItem = thisFail.item;
            b objFailItem = objFail.item;
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<b>(genericComparer1, thisFailItem, objFailItem);
          }
          // The cases differ here, so the items are never looked at. Pass against Fail gives 0 - 1
          // = -1, which means every Pass sorts before every Fail.
          return thisTag - objTag;
        }
        else
            return 1;
      }
      else
          return obj != null ? -1 : 0;
    }

    public int CompareTo(object obj)
    {
      // The cast throws InvalidCastException when obj is not a PassFail<a, b>. A null obj passes
      // the cast, and a non-null receiver then returns 1.
      return this.CompareTo((Expressions.PassFail<a, b>) obj);
    }

    /// <summary>
    /// This overload has the same case-then-item ordering as CompareTo(PassFail), but the items are
    /// compared with the supplied comp, so a caller can change how items are ordered.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
      // A cast here throws for an object of any other type, unlike Equals(object, comp), which
      // returns false in that case.
      Expressions.PassFail<a, b> other = (Expressions.PassFail<a, b>) obj;
      if (this != null)
      {
        if (other != null)
        {
          int thisTag = this is Expressions.PassFail<a, b>.Fail ? 1 : 0;
          bool otherIsFail = other is Expressions.PassFail<a, b>.Fail;
          int otherTag = otherIsFail ? 1 : 0;
          if (thisTag == otherTag)
          {
            if (this is Expressions.PassFail<a, b>.Pass)
            {
              Expressions.PassFail<a, b>.Pass thisPass = (Expressions.PassFail<a, b>.Pass) this;
              Expressions.PassFail<a, b>.Pass otherPass = (Expressions.PassFail<a, b>.Pass) other;
              a thisPassItem = thisPass.item;
              a otherPassItem = otherPass.item;
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<a>(comp, thisPassItem, otherPassItem);
            }
            Expressions.PassFail<a, b>.Fail thisFail = (Expressions.PassFail<a, b>.Fail) this;
            Expressions.PassFail<a, b>.Fail otherFail = (Expressions.PassFail<a, b>.Fail) other;
            b thisFailItem = thisFail.item;
            b otherFailItem = otherFail.item;
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<b>(comp, thisFailItem, otherFailItem);
          }
          return thisTag - otherTag;
        }
        else
            return 1;
      }
      else
          return other != null ? -1 : 0;
    }

    /// <summary>
    /// Hashes the item with comp and mixes in the case tag, so equal items in different cases
    /// usually hash differently.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
      int hc;
      if (this != null)
      {
        hc = 0;
        if (this is Expressions.PassFail<a, b>.Pass)
        {
          Expressions.PassFail<a, b>.Pass pass = (Expressions.PassFail<a, b>.Pass) this;
          hc = 0;
          // hashSeed is a fixed seed that is added into every case's hash.
          int hashSeed = -1640531527;
          a item = pass.item;
          int itemHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<a>(comp, item);
          // The tag enters through (hc << 6) + (hc >> 2). For Pass, hc is 0, so the hash is
          // hashSeed + itemHash. For Fail, hc is 1, which gives 64 + 0, so the hash is hashSeed +
          // itemHash + 64. The addition wraps on overflow in the default unchecked context.
          int y = hashSeed + (itemHash + ((hc << 6) + (hc >> 2)));
          hc = y;
        }
        else
        {
          Expressions.PassFail<a, b>.Fail fail = (Expressions.PassFail<a, b>.Fail) this;
          hc = 1;
          int hashSeed = -1640531527;
          b item = fail.item;
          int itemHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<b>(comp, item);
          int y = hashSeed + (itemHash + ((hc << 6) + (hc >> 2)));
          hc = y;
        }
      }
      else
        hc = 0;
      return hc;
    }

    /// <summary>
    /// Uses the same generic equality comparer semantics as Equals, so values that are equal under
    /// it also hash the same.
    /// </summary>
    public override sealed int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
      if (this != null)
      {
        // 'as' gives null for an object that is not a PassFail<a, b>, so such an object compares
        // unequal and nothing throws.
        Expressions.PassFail<a, b> other = obj as Expressions.PassFail<a, b>;
        if (other != null)
        {
          int thisTag = this is Expressions.PassFail<a, b>.Fail ? 1 : 0;
          bool otherIsFail = other is Expressions.PassFail<a, b>.Fail;
          int otherTag = otherIsFail ? 1 : 0;
          if (thisTag == otherTag)
          {
            if (this is Expressions.PassFail<a, b>.Pass)
            {
              Expressions.PassFail<a, b>.Pass thisPass = (Expressions.PassFail<a, b>.Pass) this;
              Expressions.PassFail<a, b>.Pass otherPass = (Expressions.PassFail<a, b>.Pass) other;
              a thisPassItem = thisPass.item;
              a otherPassItem = otherPass.item;
              // Items are tested with the caller's comp, so structural equality of nested values
              // follows that comparer.
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<a>(comp, thisPassItem, otherPassItem);
            }
            Expressions.PassFail<a, b>.Fail thisFail = (Expressions.PassFail<a, b>.Fail) this;
            Expressions.PassFail<a, b>.Fail otherFail = (Expressions.PassFail<a, b>.Fail) other;
            b thisFailItem = thisFail.item;
            b otherFailItem = otherFail.item;
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<b>(comp, thisFailItem, otherFailItem);
          }
          // Different cases are never equal, even when their items happen to be equal.
          return false;
        }
        else
          return false;
      }
      else
        return obj == null;
    }

    public bool Equals(Expressions.PassFail<a, b> obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int thisTag = this is Expressions.PassFail<a, b>.Fail ? 1 : 0;
          bool objIsFail = obj is Expressions.PassFail<a, b>.Fail;
          int objTag = objIsFail ? 1 : 0;
          if (thisTag == objTag)
          {
            if (this is Expressions.PassFail<a, b>.Pass)
            {
              Expressions.PassFail<a, b>.Pass thisPass = (Expressions.PassFail<a, b>.Pass) this;
              Expressions.PassFail<a, b>.Pass objPass = (Expressions.PassFail<a, b>.Pass) obj;
              a thisPassItem = thisPass.item;
              a objPassItem = objPass.item;
              // Uses F#'s equivalence-relation form of generic equality instead of a supplied
              // comparer. Under this form a floating-point NaN counts as equal to itself.
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<a>(thisPassItem, objPassItem);
            }
            Expressions.PassFail<a, b>.Fail thisFail = (Expressions.PassFail<a, b>.Fail) this;
            Expressions.PassFail<a, b>.Fail objFail = (Expressions.PassFail<a, b>.Fail) obj;
            b thisFailItem = thisFail.item;
            b objFailItem = objFail.item;
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<b>(thisFailItem, objFailItem);
          }
          return false;
        }
        else
          return false;
      }
      else
        return obj == null;
    }

    /// <summary>
    /// Any non-PassFail object, and null, yields false before the typed Equals is reached.
    /// </summary>
    public override sealed bool Equals(object obj)
    {
      Expressions.PassFail<a, b> other = obj as Expressions.PassFail<a, b>;
      if (other != null)
        return this.Equals(other);
      else
        return false;
    }

    /// <summary>
    /// This is the success case, tag 0, and it holds a single value of type a.
    /// </summary>
    [Serializable]
    [Diagnostics.DebuggerTypeProxy(typeof (Expressions.PassFail<,>.PassDebugProxy))]
    [Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public class Pass : Expressions.PassFail<a, b>
    {
      [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly a item;
      
      [Diagnostics.DebuggerNonUserCode]
      internal Pass(a item)
        : base()
      {
        this.item = item;
      }

      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [Diagnostics.DebuggerNonUserCode]
      public a Item
      {
        [Diagnostics.DebuggerNonUserCode] get
        {
          return this.item;
        }
      }
    }

    /// <summary>
    /// This is the failure case, tag 1, and it holds a single value of type b.
    /// </summary>
    [Serializable]
    [Diagnostics.DebuggerTypeProxy(typeof (Expressions.PassFail<,>.FailDebugProxy))]
    [Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public class Fail : Expressions.PassFail<a, b>
    {
      [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly b item;
      
      [Diagnostics.DebuggerNonUserCode]
      internal Fail(b item)
        : base()
      {
        this.item = item;
      }

      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [Diagnostics.DebuggerNonUserCode]
      public b Item
      {
        [Diagnostics.DebuggerNonUserCode] get
        {
          return this.item;
        }
      }
    }

    /// <summary>
    /// The debugger shows this proxy in place of a Pass, so only Item appears while the internal
    /// field stays hidden.
    /// </summary>
    [CompilerGenerated]
    internal class PassDebugProxy
    {
      [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly Expressions.PassFail<a, b>.Pass _obj;
      
      [Diagnostics.DebuggerNonUserCode]
      public PassDebugProxy(Expressions.PassFail<a, b>.Pass obj)
      {
        this._obj = obj;
      }

      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [Diagnostics.DebuggerNonUserCode]
      public a Item
      {
        [Diagnostics.DebuggerNonUserCode] get
        {
          return this._obj.item;
        }
      }
    }

    /// <summary>
    /// This is the matching debugger proxy for Fail, and it shows only the error item.
    /// </summary>
    [CompilerGenerated]
    internal class FailDebugProxy
    {
      [Diagnostics.DebuggerBrowsable(Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly Expressions.PassFail<a, b>.Fail _obj;
      
      [Diagnostics.DebuggerNonUserCode]
      public FailDebugProxy(Expressions.PassFail<a, b>.Fail obj)
      {
        this._obj = obj;
      }

      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [Diagnostics.DebuggerNonUserCode]
      public b Item
      {
        [Diagnostics.DebuggerNonUserCode] get
        {
          return this._obj.item;
        }
      }
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public class PassFailBuilder
  {
        /// <summary>
        /// Chains a step onto a PassFail. A Pass feeds its item to the continuation 'a', and the
        /// continuation's result becomes the result. A Fail skips the continuation entirely.
        /// </summary>
        public Expressions.PassFail<f, e> Bind<d, e, f>(Expressions.PassFail<d, e> x, FSharpFunc<d, Expressions.PassFail<f, e>> a)
    
        {
            if (x is Expressions.PassFail<d, e>.Fail)
            {
                Expressions.PassFail<d, e>.Fail fail = (Expressions.PassFail<d, e>.Fail) x;
                // The Fail is rebuilt rather than returned, because the result's success type is
                // f, not d. Its error item is carried over unchanged.
                return Expressions.PassFail<f, e>.NewFail(fail.item);
            }
            // Reaching this cast means x is not a Fail, which for the two cases is Pass. A null x
            // would fail the type test above and then throw here when its item is read.
            Expressions.PassFail<d, e>.Pass pass = (Expressions.PassFail<d, e>.Pass) x;
            return a.Invoke(pass.item);
        }
  }
}
}
