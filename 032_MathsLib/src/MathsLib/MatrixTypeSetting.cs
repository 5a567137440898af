/*
 * Represents a choice between two matrix back ends as a sealed class holding an integer tag: 0 for
 * ILNumerics and 1 for MathNetNumerics. Each choice is exposed as one shared static instance.
 * Every equality, ordering and hash member works from the tag alone, so separately built instances
 * with the same tag behave alike. Ordering follows the tag, which places ILNumerics before
 * MathNetNumerics, and text comes from F# %A formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
  [Serializable, CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  internal sealed class MatrixTypeSetting : IEquatable<MatrixTypeSetting>, IComparable<MatrixTypeSetting>, System.IComparable, IStructuralEquatable, IStructuralComparable
  {
    /// <summary>
    /// Set once by the constructor; the Is properties and all comparisons read it. A value other
    /// than 0 or 1 would match neither Is property.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// Shared instance for tag 0, returned by ILNumerics; the tag must stay in step with the
    /// UnionCase number on that getter.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly MatrixTypeSetting _unique_ILNumerics = new MatrixTypeSetting(0);

    /// <summary>
    /// Shared instance for tag 1, returned by MathNetNumerics.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly MatrixTypeSetting _unique_MathNetNumerics = new MatrixTypeSetting(1);

    /// <summary>
    /// Takes the tag without checking it. The attribute keeps MatrixTypeSetting's fields, nested
    /// types and properties from being trimmed.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(
      System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
      System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
      System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes |
      System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
      System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
      System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MatrixTypeSetting))]
    [DebuggerNonUserCode]
    internal MatrixTypeSetting(int _tag) { this._tag = _tag; }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static MatrixTypeSetting ILNumerics
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      get
      {
        return _unique_ILNumerics;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool IsILNumerics
    {
      [DebuggerNonUserCode]
      get
      {
        return this.Tag == 0;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static MatrixTypeSetting MathNetNumerics
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      get
      {
        return _unique_MathNetNumerics;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool IsMathNetNumerics
    {
      [DebuggerNonUserCode]
      get
      {
        return this.Tag == 1;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return this._tag;
      }
    }

    [System.Runtime.CompilerServices.SpecialName, DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MatrixTypeSetting, string>>(
        new PrintfFormat<FSharpFunc<MatrixTypeSetting, string>, Unit, string, string, string>("%+0.8A")).Invoke(
        this);
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MatrixTypeSetting, string>>(
        new PrintfFormat<FSharpFunc<MatrixTypeSetting, string>, Unit, string, string, MatrixTypeSetting>("%+A")).Invoke(
        this);
    }

    /// <summary>
    /// Returns the tag difference. Example: ILNumerics against MathNetNumerics gives 0 - 1 = -1,
    /// and the reverse gives 1. A null argument ranks below any instance and gives 1.
    /// </summary>
    public int CompareTo(MatrixTypeSetting obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int thisTag = this._tag;
          int objTag = obj._tag;
          if (thisTag == objTag)
            return 0;
          return thisTag - objTag;
        }
        return 1;
      }
      if (obj != null)
        return -1;
      return 0;
    }

    /// <summary>
    /// Throws InvalidCastException for an argument that is not a MatrixTypeSetting; null ranks
    /// below this.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((MatrixTypeSetting) obj);
    }

    /// <summary>
    /// The comparer is unused, since the tags are plain integers.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      MatrixTypeSetting matrixTypeSetting = (MatrixTypeSetting) obj;
      if (this != null)
      {
        if (matrixTypeSetting != null)
        {
          int thisTag = this._tag;
          int objTag = matrixTypeSetting._tag;
          if (thisTag == objTag)
            return 0;
          return thisTag - objTag;
        }
        return 1;
      }
      if (matrixTypeSetting != null)
        return -1;
      return 0;
    }

    /// <summary>
    /// The hash is the tag itself, so ILNumerics hashes as 0 and MathNetNumerics as 1; the comparer
    /// is unused.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
        return this._tag;
      return 0;
    }

    public sealed override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

    /// <summary>
    /// Any object that is not a MatrixTypeSetting, including null, is unequal; otherwise the tags
    /// decide.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (this == null)
        return obj == null;
      MatrixTypeSetting matrixTypeSetting = obj as MatrixTypeSetting;
      if (matrixTypeSetting == null)
        return false;
      int thisTag = this._tag;
      int objTag = matrixTypeSetting._tag;
      return thisTag == objTag;
    }

    public bool Equals(MatrixTypeSetting obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int thisTag = this._tag;
          int objTag = obj._tag;
          return thisTag == objTag;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Non-MatrixTypeSetting objects and null return false before the typed overload runs.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      MatrixTypeSetting matrixTypeSetting = obj as MatrixTypeSetting;
      if (matrixTypeSetting != null)
        return this.Equals(matrixTypeSetting);
      return false;
    }
  }
}
