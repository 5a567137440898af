/*
 * FilterSelection is a three-case tagged type, Above, Below or StandardDeviation, carried as an
 * int tag in a sealed class marked as an F# sum type. Each case has one shared static instance
 * returned by its property, and the Is* properties and Tag read the tag. Equality, hashing and
 * ordering all depend only on the tag, so any two instances with the same tag are equal and cases
 * sort Above, Below, StandardDeviation.
 */
using System;
using System.Collections.Generic;

namespace PointsLib.Filtering
{
    [Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    public sealed partial class FilterSelection : System.IEquatable<FilterSelection>, System.Collections.IStructuralEquatable, System.IComparable<FilterSelection>, System.IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// 0 for Above, 1 for Below, 2 for StandardDeviation; set once in the constructor and never
        /// changed.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        // Unique union cases: classes whose identity depends only on their tag
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FilterSelection _unique_Above = new FilterSelection(0);
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FilterSelection _unique_Below = new FilterSelection(1);
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FilterSelection _unique_StandardDeviation = new FilterSelection(2);
        /// <summary>
        /// Internal, so outside code gets cases only through the static properties; an instance
        /// built here with an existing tag still equals that case's singleton because comparisons
        /// use the tag, not the reference.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::PointsLib.Filtering.FilterSelection))]
        [System.Diagnostics.DebuggerNonUserCode()]
        internal FilterSelection(int _tag) { this._tag = _tag; }
        /// <summary>
        /// Returns the cached singleton, so Above is the same reference every time.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::PointsLib.Filtering.FilterSelection Above { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)] get { return _unique_Above; } }
        /// <summary>
        /// Case tests compare the tag directly, e.g. IsAbove is true only when _tag is 0.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsAbove { [System.Diagnostics.DebuggerNonUserCode()] get { return this._tag == 0; } }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::PointsLib.Filtering.FilterSelection Below { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)] get { return _unique_Below; } }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsBelow { [System.Diagnostics.DebuggerNonUserCode()] get { return this._tag == 1; } }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public static global::PointsLib.Filtering.FilterSelection StandardDeviation { [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)] get { return _unique_StandardDeviation; } }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsStandardDeviation { [System.Diagnostics.DebuggerNonUserCode()] get { return this._tag == 2; } }
        /// <summary>
        /// Exposes the raw tag, 0 to 2, for code that switches on the case number.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        public int Tag { [System.Diagnostics.DebuggerNonUserCode()] get { return _tag; } }

        [System.Runtime.CompilerServices.SpecialName()]
        [System.Diagnostics.DebuggerNonUserCode()]
        internal object __DebugDisplay() { return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<global::PointsLib.Filtering.FilterSelection, string>, Microsoft.FSharp.Core.Unit, string, string, FilterSelection>("%+0.8A")).Invoke(this); }
        /// <summary>
        /// Uses F# structured printing with the '%+A' format.
        /// </summary>
        public override string ToString() { return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<global::PointsLib.Filtering.FilterSelection, string>, Microsoft.FSharp.Core.Unit, string, string, FilterSelection>("%+A")).Invoke(this); }
        /// <summary>
        /// Returns 0 for the same instance and 1 when obj is null, so null sorts first; otherwise
        /// it orders by tag, e.g. Above.CompareTo(StandardDeviation) gives -1 because 0 &lt; 2.
        /// </summary>
        public int CompareTo(global::PointsLib.Filtering.FilterSelection obj) { if (this == obj) return 0; else if (obj == null) return 1; else { int thisTag = this._tag; int objTag = obj._tag; return thisTag == objTag ? 0 : thisTag < objTag ? -1 : 1; } }
        /// <summary>
        /// A null argument casts to null and gives 1; an argument of another type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) { return this.CompareTo((global::PointsLib.Filtering.FilterSelection)obj); }
        /// <summary>
        /// The comparer is ignored; ordering is by tag alone.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) { return this.CompareTo((global::PointsLib.Filtering.FilterSelection)obj); }
        /// <summary>
        /// The hash is the tag itself, 0, 1 or 2, whatever comparer is passed.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) { return this._tag; }
        public sealed override int GetHashCode() { return GetHashCode(System.Collections.Generic.EqualityComparer<object>.Default); }
        /// <summary>
        /// The same reference is equal; otherwise the object must be a FilterSelection with the
        /// same tag, so null or any other type gives false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) { if (this == obj) { return true; } else { global::PointsLib.Filtering.FilterSelection objTyped = obj as global::PointsLib.Filtering.FilterSelection; return objTyped != null && this._tag == objTyped._tag; } }
        public bool Equals(global::PointsLib.Filtering.FilterSelection obj) { return this.Equals(obj, System.Collections.Generic.EqualityComparer<object>.Default); }
        /// <summary>
        /// Objects of other types become null through 'as' and then compare unequal.
        /// </summary>
        public sealed override bool Equals(object obj) { return Equals(obj as global::PointsLib.Filtering.FilterSelection); }
    }
}
