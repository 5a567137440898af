/*
 * Groups a triangulation point, a plane point and a Vector3d delta into one immutable value, with
 * F#-style record equality, hashing and printing. Equality checks the three fields in declaration
 * order and stops at the first mismatch, while the hash mixes them in reverse order. Both cover
 * all three fields, so values that are equal under a comparer hash alike under it.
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

namespace PointsLib.Volumes
{
    /// <summary>
    /// Sealed with readonly fields, so a value's hash depends only on the hashes of its fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class PointAssco : IEquatable<PointAssco>, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// The three fields are exposed through TriPoint, PlanePoint and Delta at record indices 0
        /// to 2.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly I3DCoordinate TriangulationPoint;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly I3DCoordinate PlaneAnchor;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly Vector3d DeltaValue;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal I3DCoordinate TriPoint {
            [DebuggerNonUserCode]
            get
            {
                return TriangulationPoint;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal I3DCoordinate PlanePoint {
            [DebuggerNonUserCode]
            get
            {
                return PlaneAnchor;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal Vector3d Delta {
            [DebuggerNonUserCode]
            get
            {
                return DeltaValue;
            }
        }

        /// <summary>
        /// Stores the arguments unchanged, with no null checks and no test of how delta relates to
        /// the two points.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PointAssco))]
        internal PointAssco(I3DCoordinate triPoint, I3DCoordinate planePoint, Vector3d delta)
        {
            this.TriangulationPoint = triPoint;
            this.PlaneAnchor = planePoint;
            this.DeltaValue = delta;
        }

        /// <summary>
        /// F# %+A formatting, which includes the non-public fields.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PointAssco, string>>(new PrintfFormat<FSharpFunc<PointAssco, string>, Unit, string, string, PointAssco>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Null-safe hash that mixes DeltaValue, then PlaneAnchor, then TriangulationPoint, each
        /// step adding the field hash to hash shifted left 6 plus hash shifted right 2, then the
        /// constant. Overflow wraps silently.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Vector3d>(comp, DeltaValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<I3DCoordinate>(comp, PlaneAnchor) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<I3DCoordinate>(comp, TriangulationPoint) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        /// <summary>
        /// Delegates with F#'s GenericEqualityComparer so both hash entry points agree.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }



        /// <summary>
        /// Returns false for null or a non-PointAssco. Otherwise it compares TriangulationPoint,
        /// PlaneAnchor and DeltaValue in that order through comp. For example, equal points with a
        /// different delta reach the last check and return false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                PointAssco pointAssco = obj as PointAssco;
                if (pointAssco != null)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<I3DCoordinate>(comp, TriangulationPoint, pointAssco.TriangulationPoint))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<I3DCoordinate>(comp, PlaneAnchor, pointAssco.PlaneAnchor))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Vector3d>(comp, DeltaValue, pointAssco.DeltaValue);
                        }
                    }
                }
                return false;
            }
            return (PointAssco)obj == null;
        }

        /// <summary>
        /// Typed equality for IEquatable and Equals(object). It uses F#'s ER equality intrinsic for
        /// each field instead of a supplied comparer, and a null argument gives false.
        /// </summary>
        public bool Equals(PointAssco obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<I3DCoordinate>(TriangulationPoint, obj.TriangulationPoint))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<I3DCoordinate>(PlaneAnchor, obj.PlaneAnchor))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Vector3d>(DeltaValue, obj.DeltaValue);
                        }
                    }
                }
                return false;
            }
            return (PointAssco)obj == null;
        }

        /// <summary>
        /// The as-cast filters out null and other types before the typed overload runs.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            PointAssco pointAssco = obj as PointAssco;
            if (pointAssco != null)
            {
                return this.Equals(pointAssco);
            }
            return false;
        }
    }
}
