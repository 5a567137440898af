/*
 * Immutable directed edge between two Bare2DPoint values, with structural equality, ordering and
 * hashing. Ordering compares start points first and end points only on a tie, using each point's
 * own comparison. Direction matters: an edge from a to b neither equals nor sorts with one from b
 * to a. The hash mixes the end point and then the start point, so equal edges hash alike.
 */
using MathsLib;
using PlanarGeometry;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PointsLib
{
    [Serializable]
    internal sealed class TwoDEdge : IEquatable<PointsLib.TwoDEdge>, IStructuralEquatable,
                                    IComparable<TwoDEdge>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Both points are set only in the constructor; no member changes them afterwards.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Bare2DPoint startPoint;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Bare2DPoint endPoint;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        [System.Diagnostics.DebuggerNonUserCode]
        internal Bare2DPoint Start
        {
            get
            {
                return this.startPoint;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        [System.Diagnostics.DebuggerNonUserCode]
        internal Bare2DPoint End
        {
            get
            {
                return this.endPoint;
            }
        }

        internal TwoDEdge(Bare2DPoint start, Bare2DPoint end)
        {
            this.startPoint = start;
            this.endPoint = end;
        }

        public override string ToString()
        {
            // Formats through the F# printf "%+A" specifier, which prints both points with their
            // field names.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<PointsLib.TwoDEdge, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<PointsLib.TwoDEdge, string>, global::Microsoft.FSharp.Core.Unit, string, string, PointsLib.TwoDEdge>("%+A")).Invoke(this);
        }

        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // A non-null argument of another type makes this cast throw InvalidCastException.
            PointsLib.TwoDEdge objEdge = (PointsLib.TwoDEdge)obj;
            if (this != null)
            {
                if (objEdge != null)
                {
                    // The given comparer is passed down to the points, so it affects how start
                    // points are ranked.
                    int startResult = this.startPoint.CompareTo(objEdge.startPoint, comp);
                    if (startResult < 0)
                    {
                        return startResult;
                    }
                    if (startResult > 0)
                    {
                        return startResult;
                    }
                    // Reached only on equal start points; the end points then decide.
                    return this.endPoint.CompareTo(objEdge.endPoint, comp);
                }
                // A null argument ranks below any edge.
                return 1;
            }
            if (objEdge != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(PointsLib.TwoDEdge obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Uses F#'s generic comparer, so this matches the comparer overload called
                    // with that same comparer.
                    int startResult = this.startPoint.CompareTo(obj.startPoint, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
                    if (startResult < 0)
                    {
                        return startResult;
                    }
                    if (startResult > 0)
                    {
                        return startResult;
                    }
                    return this.endPoint.CompareTo(obj.endPoint, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // A null argument gives 1, and an argument of another type throws InvalidCastException
            // from the cast.
            return this.CompareTo((PointsLib.TwoDEdge)obj);
        }

        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // The end point is folded in first and the start point second; the shifts make the
                // order count, so reversed edges usually hash differently.
                hash = -1640531527 + (this.endPoint.GetHashCode(comp) + (((hash) << 6) + ((hash) >> 2)));
                hash = -1640531527 + (this.startPoint.GetHashCode(comp) + (((hash) << 6) + ((hash) >> 2)));
                return hash;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Uses F#'s generic equality comparer to hash the points.
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                PointsLib.TwoDEdge objEdge = obj as PointsLib.TwoDEdge;
                if (objEdge != null)
                {
                    // The comparer is passed to the point comparison; an argument that is not an
                    // edge gives false.
                    if (this.startPoint.Equals(objEdge.startPoint, comp))
                    {
                        return this.endPoint.Equals(objEdge.endPoint, comp);
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        public bool Equals(PointsLib.TwoDEdge obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Uses the points' own Equals without a comparer, unlike the comparer overload
                    // above.
                    if (this.startPoint.Equals(obj.startPoint))
                    {
                        return this.endPoint.Equals(obj.endPoint);
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            // Non-edges and null give false; edges go to the typed Equals.
            PointsLib.TwoDEdge objEdge = obj as PointsLib.TwoDEdge;
            if (objEdge != null)
            {
                return this.Equals(objEdge);
            }
            return false;
        }
    }
}
