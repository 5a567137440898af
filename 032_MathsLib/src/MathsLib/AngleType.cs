/*
 * Represents an angle as a two-case union: an AngleValue case holding one double, and a TwoPi case
 * with no data that is reached through one shared instance. The equality and ordering members
 * first work out a case tag, 0 for AngleValue and 1 for TwoPi, and read the double only when both
 * sides are AngleValue. Values of different cases order by their tag difference, so an AngleValue
 * sorts before TwoPi whatever its number. ToString and the debugger text come from F# %A
 * formatting of the whole value. Nested debug view classes shape what a debugger shows for each
 * case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.InteropServices;
using MathNet.Numerics.LinearAlgebra;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
  [Serializable, CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  internal abstract class AngleType : IEquatable<AngleType>, IComparable<AngleType>, System.IComparable,
    IStructuralEquatable, IStructuralComparable
  {
    /// <summary>
    /// Single instance returned by the TwoPi property. Equality tests the case by runtime type, not
    /// by reference, so a separately built _TwoPi still equals it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly AngleType _unique_TwoPi = new AngleType._TwoPi();

    /// <summary>
    /// Tells trimming tools to keep AngleType's fields, nested types and properties along with this
    /// constructor.
    /// </summary>
    [DynamicDependency(
      DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
      DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
      DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
      typeof(AngleType))]
    [DebuggerNonUserCode]
    internal AngleType() { }

    /// <summary>
    /// Builds the AngleValue case. The double is stored as given, with no range reduction, so 7.0
    /// or NaN is kept unchanged.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    internal static AngleType NewAngleValue(double item) { return new AngleType.AngleValue(item); }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool IsAngleValue
    {
      [DebuggerNonUserCode]
      get { return this is AngleType.AngleValue; }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static AngleType TwoPi
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      get { return _unique_TwoPi; }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool IsTwoPi
    {
      [DebuggerNonUserCode]
      get { return this is AngleType._TwoPi; }
    }

    /// <summary>
    /// Derived from the runtime type: 1 for _TwoPi and 0 otherwise. This matches the case numbers
    /// in the CompilationMapping attributes on NewAngleValue and TwoPi.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int Tag
    {
      [DebuggerNonUserCode]
      get
      {
        int tag;
        if (this is AngleType._TwoPi)
          tag = 1;
        else
          tag = 0;
        return tag;
      }
    }

    /// <summary>
    /// The DebuggerDisplay attributes call this, so a debugger shows F# structured formatting of
    /// the value rather than calling ToString.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName, DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AngleType, string>>(
        new PrintfFormat<FSharpFunc<AngleType, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AngleType, string>>(
        new PrintfFormat<FSharpFunc<AngleType, string>, Unit, string, string, AngleType>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by case first, then by angle. Example: AngleValue(3.0) against TwoPi gives tags 0 and
    /// 1, so the result is 0 - 1 = -1. A null argument ranks below any instance, so a non-null
    /// receiver returns 1.
    /// </summary>
    public int CompareTo(AngleType obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int thisTag;
          if (this is AngleType._TwoPi)
            thisTag = 1;
          else
            thisTag = 0;
          int objTag;
          if (obj is AngleType._TwoPi)
            objTag = 1;
          else
            objTag = 0;
          if (thisTag == objTag)
          {
            if (this is AngleType.AngleValue)
            {
              AngleType.AngleValue thisValue = (AngleType.AngleValue) this;
              AngleType.AngleValue objValue = (AngleType.AngleValue) obj;
              IComparer genericComparer = LanguagePrimitives.GenericComparer;
              double thisAngle = thisValue.item;
              double objAngle = objValue.item;
              if (thisAngle < objAngle)
                return -1;
              if (thisAngle > objAngle)
                return 1;
              if (thisAngle == objAngle)
                return 0;
              // Reached only when none of <, > or == held, which for doubles means at least one
              // angle is NaN. The F# generic comparer then decides the order.
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, thisAngle, objAngle);
            }
            // Both sides are TwoPi, which carries no data, so they are equal.
            return 0;
          }
          return thisTag - objTag;
        }
        return 1;
      }
      if (obj != null)
        return -1;
      return 0;
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is not an AngleType. A null obj passes through
    /// and ranks below this.
    /// </summary>
    public int CompareTo(object obj) { return this.CompareTo((AngleType) obj); }

    /// <summary>
    /// Uses the same ordering as CompareTo(AngleType), except that the supplied comparer, not the
    /// generic one, settles the NaN case.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      AngleType objTemp = (AngleType) obj;
      if (this != null)
      {
        if (objTemp != null)
        {
          int thisTag;
          if (this is AngleType._TwoPi)
            thisTag = 1;
          else
            thisTag = 0;
          int objTag;
          if (objTemp is AngleType._TwoPi)
            objTag = 1;
          else
            objTag = 0;
          if (thisTag == objTag)
          {
            if (this is AngleType.AngleValue)
            {
              AngleType.AngleValue thisValue = (AngleType.AngleValue) this;
              AngleType.AngleValue objValue = (AngleType.AngleValue) obj;
              double thisAngle = thisValue.item;
              double objAngle = objValue.item;
              if (thisAngle < objAngle)
                return -1;
              if (thisAngle > objAngle)
                return 1;
              if (thisAngle == objAngle)
                return 0;
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisAngle, objAngle);
            }
            return 0;
          }
          return thisTag - objTag;
        }
        return 1;
      }
      if (objTemp != null)
        return -1;
      return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        if (this is AngleType.AngleValue)
        {
          AngleType.AngleValue angleValue = (AngleType.AngleValue) this;
          int hash = 0;
          int angleHash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, angleValue.item);
          // hash is always 0, so the result is -1640531527 plus the comparer's hash of the double.
          // TwoPi always hashes as 1.
          return -1640531527 + (angleHash + ((hash << 6) + (hash >> 2)));
        }
        if (this is AngleType._TwoPi)
          return 1;
        // Reached only by a subclass that is neither case.
        return 0;
      }
      return 0;
    }

    /// <summary>
    /// Routes through the generic equality comparer, so plain hashing and structural hashing give
    /// the same number.
    /// </summary>
    public sealed override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

    /// <summary>
    /// Structural equality ignores the comparer for the double and compares with ==. Because NaN ==
    /// NaN is false, two AngleValue(NaN) are unequal here, while Equals(AngleType) reports them
    /// equal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (this == null)
        return obj == null;
      AngleType objTemp = obj as AngleType;
      if (objTemp == null)
        return false;
      int thisTag;
      if (this is AngleType._TwoPi)
        thisTag = 1;
      else
        thisTag = 0;
      int objTag;
      if (objTemp is AngleType._TwoPi)
        objTag = 1;
      else
        objTag = 0;
      if (thisTag != objTag)
        return false;
      if (this is AngleType.AngleValue)
      {
        AngleType.AngleValue thisValue = (AngleType.AngleValue) this;
        AngleType.AngleValue objValue = (AngleType.AngleValue) objTemp;
        return thisValue.item == objValue.item;
      }
      return true;
    }

    /// <summary>
    /// Returns the runtime types of both cases in tag order, AngleValue first and then TwoPi. It
    /// gets them by building a throwaway AngleValue(1) and reading the shared TwoPi instance.
    /// </summary>
    internal static Type[] GetKnownTypes()
    {
      return new Type[]
      {
        NewAngleValue(1d).GetType(),
        TwoPi.GetType()
      };
    }

    /// <summary>
    /// Typed equality requires matching case tags first; for AngleValue it then compares the
    /// doubles.
    /// </summary>
    public bool Equals(AngleType obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int thisTag;
          if (this is AngleType._TwoPi)
            thisTag = 1;
          else
            thisTag = 0;
          int objTag;
          if (obj is AngleType._TwoPi)
            objTag = 1;
          else
            objTag = 0;
          if (thisTag != objTag)
            return false;
          if (this is AngleType.AngleValue)
          {
            AngleType.AngleValue thisValue = (AngleType.AngleValue) this;
            AngleType.AngleValue objValue = (AngleType.AngleValue) obj;
            double thisAngle = thisValue.item;
            double objAngle = objValue.item;
            if (thisAngle == objAngle)
              return true;
            // x != x is true only for NaN, so this branch returns true exactly when both angles
            // are NaN. 0.0 and -0.0 have already matched through ==.
            if (thisAngle != thisAngle)
              return objAngle != objAngle;
            return false;
          }
          return true;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Any object that is not an AngleType, including null, is unequal without calling the typed
    /// overload.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      AngleType angleType = obj as AngleType;
      if (angleType != null)
        return this.Equals(angleType);
      return false;
    }

    [Serializable, System.Runtime.CompilerServices.SpecialName,
     DebuggerTypeProxy(typeof(AngleType.AngleValueDebugView)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal class AngleValue : AngleType
    {
      /// <summary>
      /// The case's only datum, fixed at construction and exposed through Item and the debug view.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly double item;

      [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
        DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(AngleType))]
      [DebuggerNonUserCode]
      internal AngleValue(double item) { this.item = item; }

      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      internal double Item
      {
        [DebuggerNonUserCode]
        get { return this.item; }
      }
    }

    [Serializable, System.Runtime.CompilerServices.SpecialName,
     DebuggerTypeProxy(typeof(AngleType.TwoPiDebugView)), DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal class _TwoPi : AngleType
    {
      [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
        DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(AngleType))]
      [DebuggerNonUserCode]
      internal _TwoPi() { }
    }

    /// <summary>
    /// Debugger proxy for _TwoPi. Its only field is hidden, so the case shows no members.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal class TwoPiDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AngleType._TwoPi _obj;

      [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
        DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(AngleType))]
      [DebuggerNonUserCode]
      public TwoPiDebugView(AngleType._TwoPi obj) { this._obj = obj; }
    }

    /// <summary>
    /// Debugger proxy for AngleValue that shows the stored double as Item.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal class AngleValueDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AngleType.AngleValue _obj;

      [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
        DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(AngleType))]
      [DebuggerNonUserCode]
      public AngleValueDebugView(AngleType.AngleValue obj) { this._obj = obj; }

      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public double Item
      {
        [DebuggerNonUserCode]
        get { return this._obj.item; }
      }
    }
  }
}
