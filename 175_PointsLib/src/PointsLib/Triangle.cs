/*
 * Holds three 3D corners as one immutable value, with F#-style record equality, hashing and
 * printing. Two triangles are equal only when the corners match position by position, so the same
 * corners in another order give an unequal triangle. GetHashCode() and Equals(object) both route
 * into the comparer-free and default-comparer paths below, and both Equals paths check the corners
 * first to third. Triangle3D keeps one of these and projects it to 2D for containment tests.
 */
using System;
using MathsLib;
using PointsLib.Expressions;
using System.Collections.Generic;
using PointsLib.PlanarGeometry;
using Microsoft.FSharp.Core;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PointsLib.Triangulations;
using PointsLib;
using System.Collections;
using PointsLib.Volumes;

namespace PointsLib
{
    /// <summary>
    /// Sealed, and the corners are readonly and set only in the constructor, so a triangle's hash
    /// can change only if a corner's own hash does.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class Triangle : IEquatable<Triangle>, System.Collections.IStructuralEquatable
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly I3DCoordinate FirstCorner;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly I3DCoordinate SecondCorner;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly I3DCoordinate ThirdCorner;
        /// <summary>
        /// Vertex1 to Vertex3 are read-only views of the corners, and their record indices 0 to 2
        /// follow the constructor's argument order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal I3DCoordinate Vertex1 {
            [DebuggerNonUserCode]
            get
            {
                return FirstCorner;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal I3DCoordinate Vertex2 {
            [DebuggerNonUserCode]
            get
            {
                return SecondCorner;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal I3DCoordinate Vertex3 {
            [DebuggerNonUserCode]
            get
            {
                return ThirdCorner;
            }
        }

        /// <summary>
        /// Stores the corners exactly as given. It checks for neither nulls nor distinct or
        /// non-collinear corners, so it also accepts a degenerate triangle.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Triangle))]
        internal Triangle(I3DCoordinate vertex1, I3DCoordinate vertex2, I3DCoordinate vertex3)
        {
            this.FirstCorner = vertex1;
            this.SecondCorner = vertex2;
            this.ThirdCorner = vertex3;
        }

        /// <summary>
        /// Uses F#'s %+A structured formatting, which also prints the non-public fields, so the
        /// text shows all three corners.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Triangle, string>>(new PrintfFormat<FSharpFunc<Triangle, string>, Unit, string, string, Triangle>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Each corner is hashed through comp, so the caller's comparer decides how the corners
        /// hash. FirstCorner is mixed in last.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // The fields are mixed from last to first, each step adding the next field's hash
                // to hash shifted left 6 plus hash shifted right 2, then adding the constant. Int
                // arithmetic wraps on overflow, which is fine for a hash.
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<I3DCoordinate>(comp, ThirdCorner) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<I3DCoordinate>(comp, SecondCorner) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<I3DCoordinate>(comp, FirstCorner) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        /// <summary>
        /// Delegates to the comparer overload with F#'s GenericEqualityComparer, so both hash entry
        /// points give the same value.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }



        /// <summary>
        /// Returns false for null or for any object that is not a Triangle. Otherwise it compares
        /// the corners first to third through comp and stops at the first mismatch. For example, a
        /// matching FirstCorner with a different SecondCorner returns false without looking at
        /// ThirdCorner.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                Triangle triangle = obj as Triangle;
                if (triangle != null)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<I3DCoordinate>(comp, FirstCorner, triangle.FirstCorner))
                    {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<I3DCoordinate>(comp, SecondCorner, triangle.SecondCorner))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<I3DCoordinate>(comp, ThirdCorner, triangle.ThirdCorner);
                    }
                    }
                }
                return false;
            }
            return (Triangle)obj == null;
        }

        /// <summary>
        /// This is the typed equality behind IEquatable and Equals(object). It compares each corner
        /// with F#'s ER equality intrinsic instead of a supplied comparer, stops at the first
        /// mismatch, and gives false for a null argument.
        /// </summary>
        public bool Equals(Triangle obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<I3DCoordinate>(FirstCorner, obj.FirstCorner))
                    {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<I3DCoordinate>(SecondCorner, obj.SecondCorner))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<I3DCoordinate>(ThirdCorner, obj.ThirdCorner);
                    }
                    }
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// The as-cast filters out null and non-Triangle objects before the typed overload runs.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            Triangle triangle = obj as Triangle;
            if (triangle != null)
            {
                return this.Equals(triangle);
            }
            return false;
        }
    }
}
