/*
 * Defines the value types of an octree over 3D points. MinMax holds an axis-aligned box as six
 * double bounds, and Axis is a three-case tag for X, Y and Z. OctreeNode<T> combines a position, a
 * Size, an optional parent, a NodeType<T> and optional MinMax bounds into one node. Each type
 * supplies structural equality and hashing, and MinMax and Axis also supply ordering, so instances
 * can serve as keys in hashed or sorted collections. MinMax checks MinX, or MinX and MaxX, itself
 * and hands the remaining work to OctreeHelpers; the bound properties of OctreeNode<T> read
 * through getBounds().
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace PointsLib
{
  namespace DataStructures
  {
    namespace FSharpOctree
    {
      /// <summary>
      /// An axis-aligned box with a lower and an upper bound per axis. All six properties are
      /// settable and nothing checks that each min is at most its max. Hash, equality and order are
      /// all derived from these fields, so a box already stored as a key in a hashed or sorted
      /// collection must not be changed.
      /// </summary>
      [Serializable]
      [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
      internal sealed class MinMax : IEquatable<MinMax>, IStructuralEquatable, IComparable<MinMax>, IComparable, IStructuralComparable
      {
        /// <summary>
        /// The backing field is read directly by comparison, hashing and equality, and also through
        /// MinX. The property adds no logic, so writing either one has the same effect; the same
        /// holds for the other five fields.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double MinXValue = default;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal double MinX
        {
          [DebuggerNonUserCode]
          get
          {
            return MinXValue;
          }
          [DebuggerNonUserCode]
          set
          {
            MinXValue = value;
          }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double MaxXValue = default;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal double MaxX
        {
          [DebuggerNonUserCode]
          get
          {
            return MaxXValue;
          }
          [DebuggerNonUserCode]
          set
          {
            MaxXValue = value;
          }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double MinYValue = default;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal double MinY
        {
          [DebuggerNonUserCode]
          get
          {
            return MinYValue;
          }
          [DebuggerNonUserCode]
          set
          {
            MinYValue = value;
          }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double MaxYValue = default;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal double MaxY
        {
          [DebuggerNonUserCode]
          get
          {
            return MaxYValue;
          }
          [DebuggerNonUserCode]
          set
          {
            MaxYValue = value;
          }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double MinZValue = default;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal double MinZ
        {
          [DebuggerNonUserCode]
          get
          {
            return MinZValue;
          }
          [DebuggerNonUserCode]
          set
          {
            MinZValue = value;
          }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double MaxZValue = default;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        internal double MaxZ
        {
          [DebuggerNonUserCode]
          get
          {
            return MaxZValue;
          }
          [DebuggerNonUserCode]
          set
          {
            MaxZValue = value;
          }
        }

        /// <summary>
        /// Arguments come in pairs per axis, min before max, in the order X, Y, Z. Passing a pair
        /// the other way round stores an inverted box without any error.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MinMax))]
        internal MinMax(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
        {
          this.MinXValue = minX;
          this.MaxXValue = maxX;
          this.MinYValue = minY;
          this.MaxYValue = maxY;
          this.MinZValue = minZ;
          this.MaxZValue = maxZ;
        }

        /// <summary>
        /// Uses the F# %+A structured printer, which lists the record fields by name, so the text
        /// follows the field order of the record.
        /// </summary>
        public override string ToString()
        {
          return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MinMax, string>>(new PrintfFormat<FSharpFunc<MinMax, string>, Unit, string, string, MinMax>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders boxes by MinX first. Null sorts before any instance: null against null gives 0,
        /// null against an instance gives -1, and an instance against null gives 1.
        /// </summary>
        public int CompareTo(MinMax obj)
        {
          if (this != null)
          {
            if (obj != null)
            {
              // This comparer is used only in the NaN branch below, which is reached when none of
              // the three direct tests holds.
              IComparer comparer = LanguagePrimitives.GenericComparer;
              double thisMinX = this.MinXValue;
              double objMinX = obj.MinXValue;
              int minXResult;
              // The three direct tests settle every pair of ordinary numbers. All three fail only
              // when at least one side is NaN, and then the generic comparer decides. For example,
              // a MinX of NaN against 0.0 reaches that branch.
              if (thisMinX < objMinX)
              {
                minXResult = -1;
              }
              else if (thisMinX > objMinX)
              {
                minXResult = 1;
              }
              else if (thisMinX == objMinX)
              {
                minXResult = 0;
              }
              else
              {
                minXResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, thisMinX, objMinX);
              }
              // A negative result on MinX settles the order right away. Zero and positive results
              // both go on to the helper together with minXResult, so the helper must take a
              // positive minXResult into account and not just compare the remaining fields.
              if (minXResult < 0)
              {
                return minXResult;
              }
              // The helper receives both boxes and the MinX outcome, which can only be 0 or 1 at
              // this point. Its last argument is passed as null.
              return global::Builders.OctreeHelpers.CompareMinMaxOffset(this, obj, minXResult, null);
            }
            else
            {
              return 1;
            }
          }
          else
          {
            return obj != null ? -1 : 0;
          }
        }

        /// <summary>
        /// Casts without a type test, so an argument that is not a MinMax throws
        /// InvalidCastException. A null argument casts to null and follows the null rules of
        /// CompareTo(MinMax).
        /// </summary>
        public int CompareTo(object obj)
        {
          return CompareTo((MinMax)obj);
        }

        /// <summary>
        /// Follows the same steps as CompareTo(MinMax), except that the caller's comparer decides
        /// the NaN case and is passed on to CompareMinMaxWithOffset in place of the generic
        /// comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
          // A cast with no type test, so a wrong argument type throws here, before any null check
          // runs.
          MinMax objTemp = (MinMax)obj;
          if (this != null)
          {
            if ((MinMax)obj != null)
            {
              double thisMinX = this.MinXValue;
              double objMinX = objTemp.MinXValue;
              int minXResult;
              if (thisMinX < objMinX)
              {
                minXResult = -1;
              }
              else if (thisMinX > objMinX)
              {
                minXResult = 1;
              }
              else if (thisMinX == objMinX)
              {
                minXResult = 0;
              }
              else
              {
                minXResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisMinX, objMinX);
              }
              if (minXResult < 0)
              {
                return minXResult;
              }
              return global::Builders.OctreeHelpers.CompareMinMaxWithOffset(comp, this, objTemp, minXResult, null);
            }
            else
            {
              return 1;
            }
          }
          else
          {
            return (MinMax)obj != null ? -1 : 0;
          }
        }

        /// <summary>
        /// Returns 0 for a null receiver. Each field's hash comes from the supplied comparer, so
        /// the same box can hash differently under different comparers.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
          if (this != null)
          {
            var hash = 0;
            // Combine the six fields in reverse declaration order, MaxZ first and MinX last, so
            // MinX lands in the lowest bits after the final step. Each step adds the constant
            // -1640531527, the field's hash and a mix of the running value, (hash << 6) + (hash >>
            // 2). Starting from hash = 0, the first step gives -1640531527 + h(MaxZ). Reordering
            // these lines changes every hash value while equality stays the same, so hashes stored
            // elsewhere would no longer match.
            hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, (this.MaxZValue)) + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.MinZValue) + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.MaxYValue) + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.MinYValue) + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.MaxXValue) + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.MinXValue) + ((hash << 6) + (hash >> 2));
            return hash;
          }
          else
          {
            return 0;
          }
        }

        /// <summary>
        /// Routes through the structural overload with the F# generic equality comparer, so both
        /// hash entry points give the same value for a given box.
        /// </summary>
        public override int GetHashCode()
        {
          return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares all six fields with == and stops at the first mismatch; comp is never
        /// consulted. NaN == NaN is false, so a box with any NaN bound does not equal even its own
        /// copy here, whereas Equals(MinMax) treats two NaNs as equal. A null receiver matches only
        /// a null argument.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
          if (this != null)
          {
            var objTemp = obj as MinMax;
            if (objTemp != null)
            {
              if ((this.MinXValue == objTemp.MinXValue) && (this.MaxXValue == objTemp.MaxXValue) && (this.MinYValue == objTemp.MinYValue) && (this.MaxYValue == objTemp.MaxYValue) && (this.MinZValue == objTemp.MinZValue) && (this.MaxZValue == objTemp.MaxZValue))
                return true;
              return false;
            }
            return false;
          }
          return (obj == null);
        }

        /// <summary>
        /// Checks MinX, then MaxX, itself and leaves the other four fields to
        /// OctreeHelpers.MinMaxEquals, which is called only when both of these match. A null
        /// argument gives false.
        /// </summary>
        public bool Equals(MinMax obj)
        {
          if (this != null)
          {
            if (obj != null)
            {
              double thisValue = this.MinXValue;
              double objValue = obj.MinXValue;
              // x != x holds only for NaN, so this test counts NaN on both sides as equal. MinX
              // NaN against NaN passes, and NaN against 1.0 fails.
              bool minXEqual = thisValue == objValue || (thisValue != thisValue && objValue != objValue);
              if (minXEqual)
              {
                thisValue = this.MaxXValue;
                objValue = obj.MaxXValue;
                bool maxXEqual = thisValue == objValue || (thisValue != thisValue && objValue != objValue);
                if (maxXEqual)
                  return global::Builders.OctreeHelpers.MinMaxEquals(this, obj, null);
                return false;
              }
              return false;
            }
            return false;
          }
          return (obj == null);
        }

        /// <summary>
        /// Returns false for null or for an argument that is not a MinMax, and otherwise defers to
        /// Equals(MinMax), so NaN bounds follow that overload's rule.
        /// </summary>
        public override bool Equals(object obj)
        {
          var objTemp = obj as MinMax;
          if (objTemp != null)
          {
            return ((IEquatable<MinMax>)this).Equals(objTemp);
          }
          return false;
        }
      }

      [Serializable]
      [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
      internal sealed partial class Axis : IEquatable<Axis>, IStructuralEquatable, IComparable<Axis>, IComparable, IStructuralComparable
      {
        /// <summary>
        /// The case tag is 0 for XAxis, 1 for YAxis and 2 for ZAxis. Ordering, equality and hashing
        /// all use this value alone.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Stores the tag unchecked. The Is properties recognise only 0, 1 and 2, so any other tag
        /// would match none of them.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Axis))]
        [DebuggerNonUserCode]
        internal Axis(int _tag)
        {
          this._tag = _tag;
        }
        /// <summary>
        /// Returns the same shared instance on every call, so two XAxis values are equal both by
        /// tag and by reference.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Axis XAxis
        {
          [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
          get
          {
            return _unique_XAxis;
          }
        }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsXAxis
        {
          [DebuggerNonUserCode]
          get
          {
            return (this._tag == 0);
          }
        }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Axis YAxis
        {
          [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
          get
          {
            return _unique_YAxis;
          }
        }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsYAxis
        {
          [DebuggerNonUserCode]
          get
          {
            return (this._tag == 1);
          }
        }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Axis ZAxis
        {
          [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
          get
          {
            return _unique_ZAxis;
          }
        }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsZAxis
        {
          [DebuggerNonUserCode]
          get
          {
            return (this._tag == 2);
          }
        }
        /// <summary>
        /// The three shared instances are created once, when the type is initialised. The Is
        /// properties test the tag, not the reference.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly static Axis _unique_XAxis = new Axis(0);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly static Axis _unique_YAxis = new Axis(1);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly static Axis _unique_ZAxis = new Axis(2);
        /// <summary>
        /// Exposes the raw tag so callers can branch on 0, 1 or 2.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal int Tag
        {
          [DebuggerNonUserCode]
          get
          {
            return _tag;
          }
        }
        /// <summary>
        /// Backs the DebuggerDisplay attribute on the class, printing the case with the %+0.8A
        /// format.
        /// </summary>
        [DebuggerNonUserCode]
        [System.Runtime.CompilerServices.SpecialName]
        internal object __DebugDisplay()
        {
          return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Axis, string>>(new PrintfFormat<FSharpFunc<Axis, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
          return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Axis, string>>(new PrintfFormat<FSharpFunc<Axis, string>, Unit, string, string, Axis>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders the cases by tag, so X comes before Y and Y before Z. The result is the tag
        /// difference and is not clamped to -1 or 1: XAxis against ZAxis gives 0 - 2 = -2. Null
        /// sorts before any case.
        /// </summary>
        public int CompareTo(Axis obj)
        {
          if (this != null)
          {
            if (obj != null)
            {
              int thisTag = this._tag;
              int objTag = obj._tag;
              if (thisTag == objTag)
              {
                return 0;
              }
              else
              {
                return thisTag - objTag;
              }
            }
            else
            {
              return 1;
            }
          }
          else
          {
            return obj != null ? -1 : 0;
          }
        }
        public int CompareTo(object obj)
        {
          return this.CompareTo((Axis)obj);
        }

        /// <summary>
        /// Ignores the comparer and gives the same result as CompareTo(Axis). An argument that is
        /// not an Axis throws on the cast.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
          Axis objTemp = (Axis)obj;
          if (this != null)
          {
            if ((Axis)obj != null)
            {
              int thisTag = this._tag;
              int objTag = (obj as Axis)._tag;
              if (thisTag == objTag)
              {
                return 0;
              }
              else
              {
                return thisTag - objTag;
              }
            }
            else
            {
              return 1;
            }
          }
          else
          {
            if ((Axis)obj != null)
              return -1;
            return 0;
          }
        }

        /// <summary>
        /// The hash is the tag itself (0, 1 or 2), so each case hashes to a distinct value. A null
        /// receiver gives 0, the same as XAxis.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
          if (!(this != null))
            return 0;
          return this._tag;
        }

        public override int GetHashCode()
        {
          return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equal exactly when the tags match; comp is unused. An argument that is not an Axis gives
        /// false, and a null receiver matches only null.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
          if (this != null)
          {
            var objTemp = obj as Axis;
            if (objTemp != null)
            {
              int thisTag = this._tag;
              int objTag = objTemp._tag;
              return thisTag == objTag;
            }
            return false;
          }
          return obj == null;
        }

        public bool Equals(Axis obj)
        {
          if (this != null)
          {
            if (obj != null)
            {
              int thisTag = this._tag;
              int objTag = obj._tag;
              if (thisTag == objTag)
                return true;
              return false;
            }
            return false;
          }
          return obj == null;
        }

        /// <summary>
        /// Returns false for null or another type, and otherwise defers to Equals(Axis).
        /// </summary>
        public override bool Equals(object obj)
        {
          var objTemp = obj as Axis;
          if (objTemp != null)
          {
            return ((IEquatable<Axis>)this).Equals(objTemp);
          }
          return false;
        }
      }

      [Serializable]
      [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
      internal sealed partial class OctreeNode<T> : IEquatable<OctreeNode<T>>, IStructuralEquatable where T : global::PointsLib.I3DCoordinate
      {
        /// <summary>
        /// Typed as I3DCoordinate rather than T, so the stored position need not be the node's type
        /// argument.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::PointsLib.I3DCoordinate PositionValue;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal global::PointsLib.I3DCoordinate Position
        {
          [DebuggerNonUserCode]
          get
          {
            return PositionValue;
          }
        }
        /// <summary>
        /// Compared and hashed through Size's own Equals and GetHashCode overloads that take a
        /// comparer, so Size decides what counts as equal dimensions.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Size DimensionsValue;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal Size Dimensions
        {
          [DebuggerNonUserCode]
          get
          {
            return DimensionsValue;
          }
        }
        /// <summary>
        /// None marks a node with no parent. The parent takes part in both equality and hashing, so
        /// two nodes are equal only when their parents also compare equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<OctreeNode<T>> ParentValue;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal FSharpOption<OctreeNode<T>> Parent
        {
          [DebuggerNonUserCode]
          get
          {
            return ParentValue;
          }
        }
        /// <summary>
        /// Has a setter, so it can change after construction, and any change also changes this
        /// node's hash and equality.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal NodeType<T> NodeTypeValue;

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal NodeType<T> NodeType
        {
          [DebuggerNonUserCode]
          get
          {
            return NodeTypeValue;
          }
          [DebuggerNonUserCode]
          set
          {
            NodeTypeValue = value;
          }
        }
        /// <summary>
        /// The bounds are optional and settable. MinX through MaxZ read them through getBounds()
        /// rather than through this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<MinMax> BoundsValue;

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal FSharpOption<MinMax> Bounds
        {
          [DebuggerNonUserCode]
          get
          {
            return BoundsValue;
          }
          [DebuggerNonUserCode]
          set
          {
            BoundsValue = value;
          }
        }

        /// <summary>
        /// Stores each argument as given. Nothing here checks that the position, dimensions and
        /// bounds agree with one another.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(OctreeNode<>))]
        internal OctreeNode(global::PointsLib.I3DCoordinate position, Size dimensions, FSharpOption<OctreeNode<T>> parent, NodeType<T> nodeType, FSharpOption<MinMax> bounds)
        {
          this.PositionValue = position;
          this.DimensionsValue = dimensions;
          this.ParentValue = parent;
          this.NodeTypeValue = nodeType;
          this.BoundsValue = bounds;
        }

        public override string ToString()
        {
          return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<OctreeNode<T>, string>>(new PrintfFormat<FSharpFunc<OctreeNode<T>, string>, Unit, string, string, OctreeNode<T>>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Mixes the five fields in reverse order, Bounds first and Position last, using the same
        /// step as MinMax. NodeType and Dimensions are hashed through their own comparer-taking
        /// GetHashCode, and the parent option through the generic hasher with the same comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
          if (this != null)
          {
            var hash = 0;
            hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<MinMax>>(comp, this.BoundsValue) + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + this.NodeTypeValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<OctreeNode<T>>>(comp, this.ParentValue) + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + this.DimensionsValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2));
            hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::PointsLib.I3DCoordinate>(comp, this.PositionValue) + ((hash << 6) + (hash >> 2));
            return hash;
          }
          else
          {
            return 0;
          }
        }

        /// <summary>
        /// Routes through the structural overload with the F# generic equality comparer, so both
        /// hash entry points agree for a given node.
        /// </summary>
        public override int GetHashCode()
        {
          return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks Position, Dimensions, Parent, NodeType and then Bounds with the given comparer,
        /// returning false at the first mismatch. The as-cast requires the same T, so a node with a
        /// different type argument gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
          if (this != null)
          {
            var objTemp = obj as OctreeNode<T>;
            if (objTemp != null)
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::PointsLib.I3DCoordinate>(comp, this.PositionValue, objTemp.PositionValue))
              {
                if (this.DimensionsValue.Equals((object)objTemp.DimensionsValue, comp))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<OctreeNode<T>>>(comp, this.ParentValue, objTemp.ParentValue))
                  {
                    if (this.NodeTypeValue.Equals((object)objTemp.NodeTypeValue, comp))
                    {
                      if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<MinMax>>(comp, this.BoundsValue, objTemp.BoundsValue))
                        return true;
                      return false;
                    }
                    return false;
                  }
                  return false;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return (obj == null);
        }

        /// <summary>
        /// Each bound property calls getBounds() on every read and takes one field from the
        /// returned MinMax, so reading all six makes six calls.
        /// </summary>
        internal double MinX
        {
          get
          {
            return this.getBounds().MinXValue;
          }
        }

        internal double MaxX
        {
          get
          {
            return this.getBounds().MaxXValue;
          }
        }

        internal double MinY
        {
          get
          {
            return this.getBounds().MinYValue;
          }
        }

        internal double MaxY
        {
          get
          {
            return this.getBounds().MaxYValue;
          }
        }

        internal double MinZ
        {
          get
          {
            return this.getBounds().MinZValue;
          }
        }

        internal double MaxZ
        {
          get
          {
            return this.getBounds().MaxZValue;
          }
        }

        /// <summary>
        /// Uses the same field order as the comparer overload, but with F# ER generic equality,
        /// under which NaN equals NaN, and the plain Equals of Size and NodeType&lt;T&gt;.
        /// </summary>
        public bool Equals(OctreeNode<T> obj)
        {
          if (this != null)
          {
            if (obj != null)
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::PointsLib.I3DCoordinate>(this.PositionValue, obj.PositionValue))
              {
                if (this.DimensionsValue.Equals(obj.DimensionsValue))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<OctreeNode<T>>>(this.ParentValue, obj.ParentValue))
                  {
                    if (this.NodeTypeValue.Equals(obj.NodeTypeValue))
                    {
                      if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<MinMax>>(this.BoundsValue, obj.BoundsValue))
                        return true;
                      return false;
                    }
                    return false;
                  }
                  return false;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return (obj == null);
        }

        /// <summary>
        /// Returns false for null or any other type, including an OctreeNode with a different type
        /// argument, and otherwise defers to Equals(OctreeNode&lt;T&gt;).
        /// </summary>
        public override bool Equals(object obj)
        {
          var objTemp = obj as OctreeNode<T>;
          if (objTemp != null)
          {
            return ((IEquatable<OctreeNode<T>>)this).Equals(objTemp);
          }
          return false;
        }
      }
    }
  }
}
