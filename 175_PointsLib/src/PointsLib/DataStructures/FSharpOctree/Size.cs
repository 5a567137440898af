/*
 * Holds an immutable width, height and depth triple with value equality, hashing and ordering over
 * the three components. Equality checks width, then height, then depth, and stops at the first
 * mismatch. Ordering is handed to OctreeHelpers.CompareSizes or CompareSizesWith, and ToString
 * formats the record through the F# printf functions with the "%+A" pattern.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Builders;


using PointsLib.DataStructures.FSharpOctree;


#nullable enable

namespace PointsLib.DataStructures.FSharpOctree;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
internal sealed class Size : IEquatable<Size>, IStructuralEquatable, IComparable<Size>, IComparable, IStructuralComparable
{
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal double Width => widthValue;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal double Height => heightValue;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal double Depth => depthValue;
    internal Size(double width, double height, double depth) { widthValue = width; heightValue = height; depthValue = depth; }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double widthValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double heightValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double depthValue;
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Size, string>>(new PrintfFormat<FSharpFunc<Size, string>, Unit, string, string, Size>("%+A")).Invoke(this);

    /// <summary>
    /// Inside an instance method this is never null, so in practice a null argument returns 1 and
    /// any Size sorts above null.
    /// </summary>
    public int CompareTo(Size? obj) => (this is not null)
        ? (obj is not null)
            ? OctreeHelpers.CompareSizes(this, obj, null)
            :1
        :(obj is not null) ? -1:0;
    /// <summary>
    /// Passing a non-Size object makes the cast throw InvalidCastException. Passing null reaches
    /// the typed overload and returns 1.
    /// </summary>
    public int CompareTo(object? obj) => CompareTo((Size?)obj);
    /// <summary>
    /// Unlike the typed overload, this one passes the supplied comparer through to OctreeHelpers,
    /// so structural comparisons can use a custom comparer.
    /// </summary>
    public int CompareTo(object? obj, IComparer comp) => (this is not null)
        ? (obj is not null)
            ? OctreeHelpers.CompareSizesWith(comp, this, (Size)obj, null)
            :1
        :(obj is not null) ? -1:0;
    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        // Components are folded in reverse order: depth, then height, then width. Each step adds
        // -1640531527 to the component hash plus the running hash shifted left 6 and right 2. For
        // example, the first step starts from 0, giving -1640531527 + h(depth). Swapping width and
        // depth therefore generally changes the hash.
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, depthValue) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, heightValue) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, widthValue) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Uses == on the doubles, so a NaN component makes two sizes unequal here. The typed Equals
    /// uses double.Equals, under which NaN equals NaN.
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp) => (this is not null)
        ? (obj as Size is var x && x is not null) && ((widthValue == x.widthValue)
            ? (heightValue == x.heightValue)
                ? depthValue == x.depthValue
                : false
            : false
        )
        : obj is null;

    public bool Equals(Size? obj) => (this is not null)
        ? obj is not null && ((widthValue.Equals(obj.widthValue))
            ? (heightValue.Equals(obj.heightValue))
                ? depthValue.Equals(obj.depthValue)
                : false
            : false
        )
        : obj is null;
    /// <summary>
    /// Routes through the typed Equals, so NaN components count as equal on this path.
    /// </summary>
    public sealed override bool Equals(object? obj) => (obj as Size is var x && x is not null) ? Equals(x) : false;
}
