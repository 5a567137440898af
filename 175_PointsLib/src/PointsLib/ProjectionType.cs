/*
 * Represents eight projection kinds as an abstract generic base with one nested subclass per kind.
 * Each subclass holds a point-building function returning type a, plus that kind's own parameters.
 * Callers create values through the static New* factories, which choose the subclass. Each
 * subclass passes a fixed integer to the base constructor, and Tag and the Is* properties read
 * that integer back, so a value's kind can be found without a type test. Fields are set once in
 * the constructors and read through same-named properties, while the nested *View classes only
 * shape what the debugger shows.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Numerics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace PointsLib
{
  /// <summary>
  /// The base constructor is internal, so code in other assemblies cannot add kinds. The SumType
  /// mapping from FSharp.Core marks the type as an F# union, which F# pattern matching, reflection
  /// and %A printing rely on.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public abstract class ProjectionType<a>
  {
    /// <summary>
    /// Case number fixed at construction: 0 OrthographicXY, 1 OrthographicXZ, 2 OrthographicYZ, 3
    /// OrthographicCustom, 4 PerspectiveCustom, 5 Equirectangular, 6 ReverseEquirectangular, 7
    /// Cylinder. Each nested subclass passes its own constant, so for these classes the tag matches
    /// the runtime type.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// Asks the .NET trimming tool to keep the fields, properties and nested types of the open
    /// generic ProjectionType&lt;&gt;. Reflection-based readers such as the %A printer reach those
    /// members without a static reference, so trimming could otherwise remove them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
    [DebuggerNonUserCode]
    internal ProjectionType(int _tag)
    {
      // No range check is made; the value is stored as passed, and the Is* properties just compare
      // it with 0 to 7.
      this._tag = _tag;
    }
    /// <summary>
    /// Union case index 0. The factories are the public way to create values because every subclass
    /// constructor is internal. pointCreator is curried: call pointCreator.Invoke(u).Invoke(v), or
    /// FSharpFunc InvokeFast with both arguments, to get an a.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    public static ProjectionType<a> NewOrthographicXY(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator)
    {
      // The function is stored as given, null included. Nothing here calls or checks it, so a bad
      // function only fails when something later invokes it.
      return new ProjectionType<a>.OrthographicXY(_pointCreator);
    }
    /// <summary>
    /// Hidden from the debugger's member list, like the other Is* properties, so the inspected
    /// value shows only its fields.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsOrthographicXY
    {
      [DebuggerNonUserCode]
      get
      {
        // True only for tag 0. For example, a value from NewOrthographicXY has Tag 0 and gives
        // true, while one from NewCylinder has Tag 7 and gives false.
        return Tag == 0;
      }
    }
    /// <summary>
    /// Union case index 1; its argument has the same type as case 0, so only the chosen factory
    /// decides the kind.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    public static ProjectionType<a> NewOrthographicXZ(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator)
    {
      return new ProjectionType<a>.OrthographicXZ(_pointCreator);
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsOrthographicXZ
    {
      [DebuggerNonUserCode]
      get
      {
        // True only for tag 1, set by the OrthographicXZ constructor.
        return Tag == 1;
      }
    }
    /// <summary>
    /// Union case index 2, again taking a single two-argument point creator.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    public static ProjectionType<a> NewOrthographicYZ(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator)
    {
      return new ProjectionType<a>.OrthographicYZ(_pointCreator);
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsOrthographicYZ
    {
      [DebuggerNonUserCode]
      get
      {
        // True only for tag 2.
        return Tag == 2;
      }
    }
    /// <summary>
    /// Case 3 is the first kind with two fields. The helper is stored beside the function in this
    /// order, matching field positions 0 and 1 in the OrthographicCustom mapping attributes.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
    public static ProjectionType<a> NewOrthographicCustom(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator, OrthographicCustomHelper _helper)
    {
      return new ProjectionType<a>.OrthographicCustom(_pointCreator, _helper);
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsOrthographicCustom
    {
      [DebuggerNonUserCode]
      get
      {
        // True only for tag 3; only then can the value be cast to OrthographicCustom to read the
        // helper.
        return Tag == 3;
      }
    }
    /// <summary>
    /// The only case whose point creator takes three doubles instead of two, so code handling
    /// pointCreator must branch on this kind. Both matrices are stored as given, with no size or
    /// shape check.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
    public static ProjectionType<a> NewPerspectiveCustom(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, a>>> _pointCreator, MathsLib.RealMatrix _transformationMatrix, MathsLib.RealMatrix _perspectiveMatrix)
    {
      return new ProjectionType<a>.PerspectiveCustom(_pointCreator, _transformationMatrix, _perspectiveMatrix);
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsPerspectiveCustom
    {
      [DebuggerNonUserCode]
      get
      {
        // True only for tag 4. For example, a value with Tag 4 can be cast to PerspectiveCustom to
        // read both matrices.
        return Tag == 4;
      }
    }
    /// <summary>
    /// Union case index 5; it takes the same single argument as the orthographic XY, XZ and YZ
    /// cases.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
    public static ProjectionType<a> NewEquirectangular(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator)
    {
      return new ProjectionType<a>.Equirectangular(_pointCreator);
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEquirectangular
    {
      [DebuggerNonUserCode]
      get
      {
        // True only for tag 5.
        return Tag == 5;
      }
    }
    /// <summary>
    /// Union case index 6; it carries the same data as case 5, so the two differ only by tag.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
    public static ProjectionType<a> NewReverseEquirectangular(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator)
    {
      return new ProjectionType<a>.ReverseEquirectangular(_pointCreator);
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsReverseEquirectangular
    {
      [DebuggerNonUserCode]
      get
      {
        // True only for tag 6.
        return Tag == 6;
      }
    }
    /// <summary>
    /// Five fields in this order: function, radius, axis direction, point on axis, normal. Values
    /// are stored unchanged, with no check on the radius sign or on the vectors' length or angle.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
    public static ProjectionType<a> NewCylinder(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator, double _radius, MathsLib.Vector3d _axisDirection, I3DCoordinate _pointOnAxis, MathsLib.Vector3d _normal)
    {
      return new ProjectionType<a>.Cylinder(_pointCreator, _radius, _axisDirection, _pointOnAxis, _normal);
    }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsCylinder
    {
      [DebuggerNonUserCode]
      get
      {
        // True only for tag 7, the highest tag in use.
        return Tag == 7;
      }
    }
    /// <summary>
    /// Every Is* property reads this. Switching on Tag is an alternative to type tests on the
    /// nested classes; for example, Tag 7 means the value can be cast to Cylinder.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return _tag;
      }
    }
    /// <summary>
    /// Backs the DebuggerDisplay attribute on the base and on each case. The debugger calls it when
    /// showing a value, and "nq" drops the quotes around the returned text.
    /// </summary>
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      // Builds a printf format and applies it to this on each call, rendering through F#
      // structured %A printing. The format string differs from the one ToString uses, so debugger
      // text and ToString text may differ.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ProjectionType<a>, string>>(new PrintfFormat<FSharpFunc<ProjectionType<a>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }
    public override string ToString()
    {
      // Uses F# %A structured printing, which renders the case name and its field values through
      // reflection over the union mapping.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ProjectionType<a>, string>>(new PrintfFormat<FSharpFunc<ProjectionType<a>, string>, Unit, string, string, ProjectionType<a>>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Case 0. It is public so callers can type-test and read pointCreator, but only
    /// NewOrthographicXY can create it because the constructor is internal. DebuggerTypeProxy makes
    /// the debugger show OrthographicXYView in place of this class's own members.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ProjectionType<>.OrthographicXYView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class OrthographicXY : ProjectionType<a>
    {
      /// <summary>
      /// Hidden from debugger browsing; the pointCreator property and the view expose it instead.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpFunc<double, FSharpFunc<double, a>> _pointCreator;

      /// <summary>
      /// The base(0) call sets the tag that IsOrthographicXY tests. Changing that constant alone
      /// would make IsOrthographicXY disagree with the runtime type.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      internal OrthographicXY(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator)
        : base(0)
      {
        this._pointCreator = _pointCreator;
      }
      /// <summary>
      /// Mapping (0, 0) means case 0, field position 0. F# matching and reflection read these
      /// indexes, so reordering fields requires updating the attributes together.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _pointCreator;
        }
      }
    }

    /// <summary>
    /// Case 1, with the same shape as OrthographicXY. Only the tag and mapping indexes differ, so
    /// the two are told apart by Tag or type, not by field contents.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ProjectionType<>.OrthographicXZView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class OrthographicXZ : ProjectionType<a>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpFunc<double, FSharpFunc<double, a>> _pointCreator;

      /// <summary>
      /// Passes tag 1 to the base, which IsOrthographicXZ tests.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      internal OrthographicXZ(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator)
        : base(1)
      {
        this._pointCreator = _pointCreator;
      }
      /// <summary>
      /// Mapping (1, 0): case 1, field position 0.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _pointCreator;
        }
      }
    }

    /// <summary>
    /// Case 2, again holding only a two-argument point creator.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ProjectionType<>.OrthographicYZView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class OrthographicYZ : ProjectionType<a>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpFunc<double, FSharpFunc<double, a>> _pointCreator;

      /// <summary>
      /// Passes tag 2 to the base, which IsOrthographicYZ tests.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      internal OrthographicYZ(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator)
        : base(2)
      {
        this._pointCreator = _pointCreator;
      }
      /// <summary>
      /// Mapping (2, 0): case 2, field position 0.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _pointCreator;
        }
      }
    }

    /// <summary>
    /// Case 3 adds an OrthographicCustomHelper to the point creator. Both are readonly, so neither
    /// reference can change after construction.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ProjectionType<>.OrthographicCustomView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class OrthographicCustom : ProjectionType<a>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpFunc<double, FSharpFunc<double, a>> _pointCreator;
      /// <summary>
      /// Stored as passed; nothing in this type reads or calls it beyond returning it.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly OrthographicCustomHelper _helper;

      /// <summary>
      /// Passes tag 3 to the base. Fields are assigned in parameter order, matching the mapping
      /// positions 0 and 1.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      internal OrthographicCustom(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator, OrthographicCustomHelper _helper)
        : base(3)
      {
        this._pointCreator = _pointCreator;
        this._helper = _helper;
      }
      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _pointCreator;
        }
      }
      /// <summary>
      /// Mapping (3, 1): case 3, field position 1. Positional F# matching such as
      /// OrthographicCustom(f, h) binds h to this.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
      [DebuggerNonUserCode]
      public OrthographicCustomHelper helper
      {
        [DebuggerNonUserCode]
        get
        {
          return _helper;
        }
      }
    }

    /// <summary>
    /// Case 4, the only case with three fields of two different matrix roles and a three-argument
    /// creator.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ProjectionType<>.PerspectiveCustomView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class PerspectiveCustom : ProjectionType<a>
    {
      /// <summary>
      /// Curried over three doubles: call Invoke(x).Invoke(y).Invoke(z), or InvokeFast with three
      /// arguments, to get an a.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, a>>> _pointCreator;
      /// <summary>
      /// Stored as passed; this type neither copies nor checks it.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly MathsLib.RealMatrix _transformationMatrix;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly MathsLib.RealMatrix _perspectiveMatrix;

      /// <summary>
      /// Passes tag 4 to the base. Assignment order follows the mapping positions 0, 1 and 2.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      internal PerspectiveCustom(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, a>>> _pointCreator, MathsLib.RealMatrix _transformationMatrix, MathsLib.RealMatrix _perspectiveMatrix)
        : base(4)
      {
        this._pointCreator = _pointCreator;
        this._transformationMatrix = _transformationMatrix;
        this._perspectiveMatrix = _perspectiveMatrix;
      }
      [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, a>>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _pointCreator;
        }
      }
      /// <summary>
      /// Mapping (4, 1): second field of case 4.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
      [DebuggerNonUserCode]
      public MathsLib.RealMatrix transformationMatrix
      {
        [DebuggerNonUserCode]
        get
        {
          return _transformationMatrix;
        }
      }
      /// <summary>
      /// Mapping (4, 2): third and last field of case 4.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
      [DebuggerNonUserCode]
      public MathsLib.RealMatrix perspectiveMatrix
      {
        [DebuggerNonUserCode]
        get
        {
          return _perspectiveMatrix;
        }
      }
    }

    /// <summary>
    /// Case 5. It holds the same single field as case 6, so the tag is the only difference between
    /// them.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ProjectionType<>.EquirectangularView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Equirectangular : ProjectionType<a>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpFunc<double, FSharpFunc<double, a>> _pointCreator;

      /// <summary>
      /// Passes tag 5 to the base, which IsEquirectangular tests.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      internal Equirectangular(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator)
        : base(5)
      {
        this._pointCreator = _pointCreator;
      }
      /// <summary>
      /// Mapping (5, 0): case 5, field position 0.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _pointCreator;
        }
      }
    }

    /// <summary>
    /// Case 6. Swapping the Equirectangular and ReverseEquirectangular factories in caller code
    /// would go unnoticed by the types, because their data is identical.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ProjectionType<>.ReverseEquirectangularView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class ReverseEquirectangular : ProjectionType<a>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpFunc<double, FSharpFunc<double, a>> _pointCreator;

      /// <summary>
      /// Passes tag 6 to the base, which IsReverseEquirectangular tests.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      internal ReverseEquirectangular(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator)
        : base(6)
      {
        this._pointCreator = _pointCreator;
      }
      /// <summary>
      /// Mapping (6, 0): case 6, field position 0.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _pointCreator;
        }
      }
    }

    /// <summary>
    /// Case 7, the kind with the most fields, five in all, each read back through a property of the
    /// same name without the leading underscore.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(ProjectionType<>.CylinderView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class Cylinder : ProjectionType<a>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpFunc<double, FSharpFunc<double, a>> _pointCreator;
      /// <summary>
      /// A plain double with no range enforced; zero, negative and NaN values are all stored.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly double _radius;
      /// <summary>
      /// Stored as given; no normalisation is done here.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly MathsLib.Vector3d _axisDirection;
      /// <summary>
      /// Held through the I3DCoordinate interface, so any implementation can be supplied.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly I3DCoordinate _pointOnAxis;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly MathsLib.Vector3d _normal;

      /// <summary>
      /// Passes tag 7 to the base, then assigns the five fields in mapping order 0 to 4.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      internal Cylinder(FSharpFunc<double, FSharpFunc<double, a>> _pointCreator, double _radius, MathsLib.Vector3d _axisDirection, I3DCoordinate _pointOnAxis, MathsLib.Vector3d _normal)
        : base(7)
      {
        this._pointCreator = _pointCreator;
        this._radius = _radius;
        this._axisDirection = _axisDirection;
        this._pointOnAxis = _pointOnAxis;
        this._normal = _normal;
      }
      [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _pointCreator;
        }
      }
      /// <summary>
      /// Mapping (7, 1): radius is the second field of case 7.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 7, 1)]
      [DebuggerNonUserCode]
      public double radius
      {
        [DebuggerNonUserCode]
        get
        {
          return _radius;
        }
      }
      /// <summary>
      /// Mapping (7, 2): third field of case 7.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 7, 2)]
      [DebuggerNonUserCode]
      public MathsLib.Vector3d axisDirection
      {
        [DebuggerNonUserCode]
        get
        {
          return _axisDirection;
        }
      }
      /// <summary>
      /// Mapping (7, 3): fourth field of case 7.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 7, 3)]
      [DebuggerNonUserCode]
      public I3DCoordinate pointOnAxis
      {
        [DebuggerNonUserCode]
        get
        {
          return _pointOnAxis;
        }
      }
      /// <summary>
      /// Mapping (7, 4): last field of case 7.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 7, 4)]
      [DebuggerNonUserCode]
      public MathsLib.Vector3d normal
      {
        [DebuggerNonUserCode]
        get
        {
          return _normal;
        }
      }
    }

    /// <summary>
    /// Debugger proxy named by OrthographicXY's DebuggerTypeProxy attribute. The debugger builds it
    /// from the inspected value and lists its public properties in place of the case's own members.
    /// </summary>
    [SpecialName]
    internal class OrthographicXYView
    {
      /// <summary>
      /// Hidden, so the debugger lists only the forwarded properties and not the wrapped object.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ProjectionType<a>.OrthographicXY _obj;

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      public OrthographicXYView(ProjectionType<a>.OrthographicXY obj)
      {
        // Keeps a reference to the inspected value, not a copy of its fields.
        _obj = obj;
      }
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          // Reads the case's internal field directly, which is possible because the view is nested
          // in the same generic type.
          return _obj._pointCreator;
        }
      }
    }

    /// <summary>
    /// Proxy for OrthographicXZ, with one forwarded property like the XY view.
    /// </summary>
    [SpecialName]
    internal class OrthographicXZView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ProjectionType<a>.OrthographicXZ _obj;

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      public OrthographicXZView(ProjectionType<a>.OrthographicXZ obj)
      {
        _obj = obj;
      }
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          // Forwards case 1's stored function unchanged.
          return _obj._pointCreator;
        }
      }
    }

    /// <summary>
    /// Proxy for OrthographicYZ.
    /// </summary>
    [SpecialName]
    internal class OrthographicYZView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ProjectionType<a>.OrthographicYZ _obj;

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      public OrthographicYZView(ProjectionType<a>.OrthographicYZ obj)
      {
        _obj = obj;
      }
      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          // Forwards case 2's stored function unchanged.
          return _obj._pointCreator;
        }
      }
    }

    /// <summary>
    /// Proxy for OrthographicCustom; it forwards both fields so the debugger shows the helper as
    /// well as the function.
    /// </summary>
    [SpecialName]
    internal class OrthographicCustomView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ProjectionType<a>.OrthographicCustom _obj;

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      public OrthographicCustomView(ProjectionType<a>.OrthographicCustom obj)
      {
        _obj = obj;
      }
      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj._pointCreator;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
      [DebuggerNonUserCode]
      public OrthographicCustomHelper helper
      {
        [DebuggerNonUserCode]
        get
        {
          // Forwards the stored helper reference unchanged.
          return _obj._helper;
        }
      }
    }

    /// <summary>
    /// Proxy for PerspectiveCustom, forwarding the three-argument function and both matrices.
    /// </summary>
    [SpecialName]
    internal class PerspectiveCustomView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ProjectionType<a>.PerspectiveCustom _obj;

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      public PerspectiveCustomView(ProjectionType<a>.PerspectiveCustom obj)
      {
        _obj = obj;
      }
      [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, a>>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj._pointCreator;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
      [DebuggerNonUserCode]
      public MathsLib.RealMatrix transformationMatrix
      {
        [DebuggerNonUserCode]
        get
        {
          // Forwards the same matrix reference the case holds.
          return _obj._transformationMatrix;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
      [DebuggerNonUserCode]
      public MathsLib.RealMatrix perspectiveMatrix
      {
        [DebuggerNonUserCode]
        get
        {
          // Forwards the perspective matrix reference unchanged.
          return _obj._perspectiveMatrix;
        }
      }
    }

    /// <summary>
    /// Proxy for Equirectangular.
    /// </summary>
    [SpecialName]
    internal class EquirectangularView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ProjectionType<a>.Equirectangular _obj;

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      public EquirectangularView(ProjectionType<a>.Equirectangular obj)
      {
        _obj = obj;
      }
      [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj._pointCreator;
        }
      }
    }

    /// <summary>
    /// Proxy for ReverseEquirectangular; it looks the same in the debugger as EquirectangularView
    /// except for the case name shown by DebuggerDisplay.
    /// </summary>
    [SpecialName]
    internal class ReverseEquirectangularView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ProjectionType<a>.ReverseEquirectangular _obj;

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      public ReverseEquirectangularView(ProjectionType<a>.ReverseEquirectangular obj)
      {
        _obj = obj;
      }
      [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj._pointCreator;
        }
      }
    }

    /// <summary>
    /// Proxy for Cylinder; it forwards all five fields in the same order and with the same mapping
    /// indexes as the case itself.
    /// </summary>
    [SpecialName]
    internal class CylinderView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ProjectionType<a>.Cylinder _obj;

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectionType<>))]
      [DebuggerNonUserCode]
      public CylinderView(ProjectionType<a>.Cylinder obj)
      {
        _obj = obj;
      }
      [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
      [DebuggerNonUserCode]
      public FSharpFunc<double, FSharpFunc<double, a>> pointCreator
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj._pointCreator;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 7, 1)]
      [DebuggerNonUserCode]
      public double radius
      {
        [DebuggerNonUserCode]
        get
        {
          // Returns the stored radius unchanged, so the debugger shows values such as 0 or
          // negatives exactly as given.
          return _obj._radius;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 7, 2)]
      [DebuggerNonUserCode]
      public MathsLib.Vector3d axisDirection
      {
        [DebuggerNonUserCode]
        get
        {
          return _obj._axisDirection;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 7, 3)]
      [DebuggerNonUserCode]
      public I3DCoordinate pointOnAxis
      {
        [DebuggerNonUserCode]
        get
        {
          // Forwards the stored I3DCoordinate reference.
          return _obj._pointOnAxis;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 7, 4)]
      [DebuggerNonUserCode]
      public MathsLib.Vector3d normal
      {
        [DebuggerNonUserCode]
        get
        {
          // Forwards the stored normal, the last of the five Cylinder fields.
          return _obj._normal;
        }
      }
    }
  }
}
