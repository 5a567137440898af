/*
 * Holds a line as a point on it plus a direction vector, with F# record-style structural equality
 * and hashing. Both fields take part in Equals and GetHashCode. Two Lines are therefore equal only
 * when their points and vectors match. The same geometric line given by another point or a scaled
 * direction does not count as equal.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using MathsLib;

namespace PointsLib
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Line : IEquatable<Line>, IStructuralEquatable
    {
        internal I3DCoordinate anchorPoint;
        internal Vector3d directionVector;

        public I3DCoordinate PointOnLine
        {
            get { return anchorPoint; }
        }

        public Vector3d Direction
        {
            get { return directionVector; }
        }

        /// <summary>
        /// Neither argument is checked, and the direction is stored as given, without normalising.
        /// </summary>
        public Line(I3DCoordinate pointOnLine, Vector3d direction)
        {
            anchorPoint = pointOnLine;
            directionVector = direction;
        }

        public override string ToString()
        {
            // Formats the whole record with F#'s structured %A printer.
            var format = new PrintfFormat<FSharpFunc<Line, string>, Unit, string, string, Line>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Line, string>>(format).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Mixes the direction's hash first and then the anchor's. Each step adds the field
            // hash, the running hash shifted left 6 and right 2, and a fixed constant. Because the
            // hash starts at 0, the first step is just the constant plus the direction's hash.
            // Swapping the two steps changes the result.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Vector3d>(comp, directionVector) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<I3DCoordinate>(comp, anchorPoint) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            Line other = obj as Line;
            if (other == null)
            {
                return false;
            }
            // Compares both fields through the supplied comparer, so an IStructuralEquatable
            // caller decides how points and vectors are matched.
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<I3DCoordinate>(comp, anchorPoint, other.anchorPoint)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Vector3d>(comp, directionVector, other.directionVector);
        }

        public bool Equals(Line obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Uses F#'s equivalence-relation form of generic equality on both fields instead of an
            // outside comparer.
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<I3DCoordinate>(anchorPoint, obj.anchorPoint)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Vector3d>(directionVector, obj.directionVector);
        }

        public override bool Equals(object obj)
        {
            Line other = obj as Line;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
