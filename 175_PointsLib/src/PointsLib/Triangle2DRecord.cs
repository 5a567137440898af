/*
 * Holds a 2D triangle as three Bare2DPoint vertices, with F#-style record equality, hashing and a
 * total ordering, and exposes the vertices as I2DCoordinate through I2DTriangle. The ordering is
 * lexicographic: the first vertices decide unless they tie, then the second, then the third.
 * Equality and ordering are both position-sensitive, so the same three points in another order
 * give a different record. DelauneyTriangulation receives these records in an FSharpSet, which
 * orders them by this comparison.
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
    /// Sealed and immutable, because the three points are readonly and set only in the constructor.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class Triangle2DRecord : IEquatable<Triangle2DRecord>, System.Collections.IStructuralEquatable, IComparable<Triangle2DRecord>, IComparable, System.Collections.IStructuralComparable, I2DTriangle
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly Bare2DPoint FirstPoint;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly Bare2DPoint SecondPoint;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        internal readonly Bare2DPoint ThirdPoint;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal Bare2DPoint FirstVertex {
            [DebuggerNonUserCode]
            get
            {
                return FirstPoint;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal Bare2DPoint SecondVertex {
            [DebuggerNonUserCode]
            get
            {
                return SecondPoint;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal Bare2DPoint ThirdVertex {
            [DebuggerNonUserCode]
            get
            {
                return ThirdPoint;
            }
        }

        /// <summary>
        /// Stores the vertices in the order given, with no check for duplicate or collinear points.
        /// The caller's vertex order therefore becomes part of the record's identity.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Triangle2DRecord))]
        internal Triangle2DRecord(Bare2DPoint firstVertex, Bare2DPoint secondVertex, Bare2DPoint thirdVertex)
        {
            this.FirstPoint = firstVertex;
            this.SecondPoint = secondVertex;
            this.ThirdPoint = thirdVertex;
        }

        /// <summary>
        /// F# %+A formatting, which includes the non-public point fields.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Triangle2DRecord, string>>(new PrintfFormat<FSharpFunc<Triangle2DRecord, string>, Unit, string, string, Triangle2DRecord>("%+A")).Invoke(this);
        }



        /// <summary>
        /// Typed comparison used by IComparable&lt;Triangle2DRecord&gt; and by CompareTo(object).
        /// Each vertex pair is compared with F#'s GenericComparer. For example, if the first points
        /// compare 0 and the second points 1, the result is 1 and the third points are never looked
        /// at.
        /// </summary>
        public int CompareTo(Triangle2DRecord obj)
        {
            if (this != null)
            {
                if (obj != null)
            {
                Triangle2DRecord objRecord = obj;
                int firstResult;
                System.Collections.IComparer comparer = LanguagePrimitives.GenericComparer;
                Bare2DPoint thisPoint = FirstPoint;
                Bare2DPoint objPoint = objRecord.FirstPoint;
                // A negative result returns at once; a positive one falls through to the final
                // return of firstResult. Only zero goes on to the next vertex.
                firstResult = thisPoint.CompareTo(objPoint, comparer);
                if (firstResult < 0)
                {
                        return firstResult;
                    }
                    // Given the check above, firstResult <= 0 here means firstResult == 0, a tie that is broken by
                    // the next vertex.
                    if (firstResult <= 0)
                    {
                    // The second vertices decide next. A negative result returns at once, a
                    // positive one returns after the check below, and zero moves on to the third
                    // vertices.
                    comparer = LanguagePrimitives.GenericComparer;
                    thisPoint = SecondPoint;
                    objPoint = objRecord.SecondPoint;
                    int secondResult = thisPoint.CompareTo(objPoint, comparer);
                    if (secondResult < 0)
                    {
                        return secondResult;
                    }
                    if (secondResult <= 0)
                    {
                            comparer = LanguagePrimitives.GenericComparer;
                            thisPoint = ThirdPoint;
                            objPoint = objRecord.ThirdPoint;
                            // Both earlier pairs tied, so the third pair gives the final answer,
                            // and 0 means all three points are equal.
                            return thisPoint.CompareTo(objPoint, comparer);
                        }
                        return secondResult;
                    }
                    return firstResult;
                }
                // A non-null record sorts after a null argument.
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of another type. A null argument
        /// passes through and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((Triangle2DRecord)obj);
        }



        /// <summary>
        /// Walks the vertices in the same lexicographic order as the typed overload, but every
        /// vertex comparison uses the caller's comp. The cast runs before the null check, so an
        /// argument of another type throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            Triangle2DRecord objRecord = (Triangle2DRecord)obj;
            if (this != null)
            {
                if (obj != null)
                {
                    int firstResult;
                    Bare2DPoint thisPoint = FirstPoint;
                    Bare2DPoint objPoint = objRecord.FirstPoint;
                    firstResult = thisPoint.CompareTo(objPoint, comp);
                    if (firstResult < 0)
                    {
                        return firstResult;
                    }
                    if (firstResult <= 0)
                    {
                        thisPoint = SecondPoint;
                        objPoint = objRecord.SecondPoint;
                        int secondResult = thisPoint.CompareTo(objPoint, comp);
                        if (secondResult < 0)
                        {
                            return secondResult;
                        }
                        if (secondResult <= 0)
                        {
                            thisPoint = ThirdPoint;
                            objPoint = objRecord.ThirdPoint;
                            return thisPoint.CompareTo(objPoint, comp);
                        }
                        return secondResult;
                    }
                    return firstResult;
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Mixes ThirdPoint, then SecondPoint, then FirstPoint. Each step adds that point's hash
        /// under comp to hash shifted left 6 plus hash shifted right 2, then adds the constant. Int
        /// overflow wraps.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                hash = -1640531527 + (this.ThirdPoint.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (this.SecondPoint.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (this.FirstPoint.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        /// <summary>
        /// Uses F#'s GenericEqualityComparer so it agrees with the comparer overload.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }



        /// <summary>
        /// Returns false for null or a non-record object. Otherwise it checks the points in field
        /// order through comp and stops at the first mismatch.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                Triangle2DRecord objRecord = obj as Triangle2DRecord;
                if (objRecord != null)
                {
                    Bare2DPoint thisPoint = FirstPoint;
                    Bare2DPoint objPoint = objRecord.FirstPoint;
                    if (thisPoint.Equals(objPoint, comp))
                    {
                        thisPoint = SecondPoint;
                        objPoint = objRecord.SecondPoint;
                        if (thisPoint.Equals(objPoint, comp))
                        {
                            thisPoint = ThirdPoint;
                            objPoint = objRecord.ThirdPoint;
                            return thisPoint.Equals(objPoint, comp);
                        }
                    }
                }
                return false;
            }
            return (Triangle2DRecord)obj == null;
        }

        /// <summary>
        /// Internal views of the points as I2DCoordinate. They return the same objects as the
        /// explicit I2DTriangle members below, which serve callers that hold the interface.
        /// </summary>
        internal I2DCoordinate Vertex1
        {
            get
            {
                return FirstPoint;
            }
        }

        internal I2DCoordinate Vertex2
        {
            get
            {
                return SecondPoint;
            }
        }

        internal I2DCoordinate Vertex3
        {
            get
            {
                return ThirdPoint;
            }
        }

        I2DCoordinate I2DTriangle.Vertex1
        {
            get
            {
                return FirstPoint;
            }
        }

        I2DCoordinate I2DTriangle.Vertex2
        {
            get
            {
                return SecondPoint;
            }
        }

        I2DCoordinate I2DTriangle.Vertex3
        {
            get
            {
                return ThirdPoint;
            }
        }

        /// <summary>
        /// Typed equality through each Bare2DPoint's own Equals, used by IEquatable and
        /// Equals(object). A null argument gives false.
        /// </summary>
        public bool Equals(Triangle2DRecord obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (FirstPoint.Equals(obj.FirstPoint))
                    {
                        if (SecondPoint.Equals(obj.SecondPoint))
                        {
                            return ThirdPoint.Equals(obj.ThirdPoint);
                        }
                    }
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// The as-cast filters out null and other types before the typed comparison.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            Triangle2DRecord objRecord = obj as Triangle2DRecord;
            if (objRecord != null)
            {
                return this.Equals(objRecord);
            }
            return false;
        }
    }
}
