/*
 * Represents a fixed set in 3D space as one of four tagged cases: Empty, All, a Line carrying a
 * Vector3d, or One carrying a single I3DCoordinate. Empty and All are shared singletons, while
 * Line and One are subclasses created through NewLine and NewOne. Tag drives every case test, hash
 * and equality check, so each tag number must stay matched to the subclass that passes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Microsoft.FSharp.Core;

using MathsLib;


namespace PointsLib.Maths
{
  [Serializable]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public class FixedSet : IEquatable<FixedSet>, IStructuralEquatable
  {
    /// <summary>
    /// Case number: 0 is Empty, 1 is All, 2 is Line and 3 is One; equality and hashing cast to Line
    /// or One based on this value alone.
    /// </summary>
    internal readonly int _tag;

    /// <summary>
    /// There is one shared instance for each case without a payload, so any two Empty values, or
    /// any two All values, are equal by tag.
    /// </summary>
    internal static readonly FixedSet _unique_Empty = new FixedSet(0);

    internal static readonly FixedSet _unique_All = new FixedSet(1);

    /// <summary>
    /// Internal, so code outside the assembly can get instances only through Empty, All, NewLine
    /// and NewOne.
    /// </summary>
    internal FixedSet(int tag)
    {
      this._tag = tag;
    }

    public static FixedSet Empty
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      get { return _unique_Empty; }
    }

    public bool IsEmpty => Tag == 0;

    public static FixedSet All
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      get { return _unique_All; }
    }

    public bool IsAll => Tag == 1;

    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static FixedSet NewLine(Vector3d item) => new Line(item);

    public bool IsLine => Tag == 2;

    [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
    public static FixedSet NewOne(I3DCoordinate item) => new One(item);

    public bool IsOne => Tag == 3;

    public int Tag => _tag;

    public override string ToString()
    {
      // Uses F# %+A structured formatting to print the case and its payload.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FixedSet, string>>(new PrintfFormat<FSharpFunc<FixedSet, string>, Unit, string, string, FixedSet>("%+A")).Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      int hash;
      // For the payload cases, the item's hash, taken with the supplied comparer, is added to a
      // tag-derived value plus a fixed offset: (2<<6)+(2>>2) = 128 for Line and (3<<6)+(3>>2) =
      // 192 for One. Empty and All hash to their tag, 0 or 1.
      switch (Tag)
      {
        case 2:
          hash = 2;
          return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Vector3d>(comp, ((Line)this).item) + ((hash << 6) + (hash >> 2)));
        case 3:
          hash = 3;
          return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<I3DCoordinate>(comp, ((One)this).item) + ((hash << 6) + (hash >> 2)));
        default:
          return _tag;
      }
    }

    public sealed override int GetHashCode()
    {
      // Uses the default F# generic comparer, so the plain hash goes with the plain Equals.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      FixedSet other = obj as FixedSet;
      // Different cases are never equal, and this check also guards the casts below.
      if (other == null || _tag != other._tag)
      {
        return false;
      }
      switch (Tag)
      {
        case 2:
          return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Vector3d>(comp, ((Line)this).item, ((Line)other).item);
        case 3:
          return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<I3DCoordinate>(comp, ((One)this).item, ((One)other).item);
        default:
          // Empty and All carry no payload, so a matching tag is enough.
          return true;
      }
    }

    public bool Equals(FixedSet obj)
    {
      if (obj == null || _tag != obj._tag)
      {
        return false;
      }
      switch (Tag)
      {
        case 2:
          // Without a comparer, the payloads are compared with F# generic equality.
          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Vector3d>(((Line)this).item, ((Line)obj).item);
        case 3:
          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<I3DCoordinate>(((One)this).item, ((One)obj).item);
        default:
          return true;
      }
    }

    public sealed override bool Equals(object obj)
    {
      // Null or non-FixedSet arguments return false; otherwise the typed Equals decides.
      FixedSet other = obj as FixedSet;
      if (other != null)
      {
        return Equals(other);
      }
      return false;
    }

    [Serializable]
    public class Line : FixedSet
    {
      /// <summary>
      /// Payload of the Line case; it is readonly, so its hash and equality cannot change after
      /// construction.
      /// </summary>
      internal readonly Vector3d item;

      /// <summary>
      /// Passes tag 2 so the base class treats this instance as a Line.
      /// </summary>
      internal Line(Vector3d item) : base(2)
      {
        this.item = item;
      }

      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      public Vector3d Item => item;
    }

    [Serializable]
    public class One : FixedSet
    {
      /// <summary>
      /// Payload of the One case; it is readonly, but equality and hashing also depend on how the
      /// I3DCoordinate implementation behaves.
      /// </summary>
      internal readonly I3DCoordinate item;

      internal One(I3DCoordinate item) : base(3)
      {
        this.item = item;
      }

      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      public I3DCoordinate Item => item;
    }
  }
}
