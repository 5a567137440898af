using MathsLib;
using PlanarGeometry;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PointsLib
{
    /// <summary>
    /// Directed 2D edge; equality and ordering depend on direction, so (a, b) and (b, a) are
    /// different edges.
    /// </summary>
    [Serializable]
    internal sealed class TwoDEdge : IEquatable<PointsLib.TwoDEdge>, IStructuralEquatable,
                                    IComparable<TwoDEdge>, IComparable, IStructuralComparable
    {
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
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<PointsLib.TwoDEdge, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<PointsLib.TwoDEdge, string>, global::Microsoft.FSharp.Core.Unit, string, string, PointsLib.TwoDEdge>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares by start point, then by end point, and passes comp down to the points. A
        /// non-TwoDEdge argument throws on the cast.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            PointsLib.TwoDEdge obj2 = (PointsLib.TwoDEdge)obj;
            if (this != null)
            {
                if (obj2 != null)
                {
                    int num = this.startPoint.CompareTo(obj2.startPoint, comp);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    return this.endPoint.CompareTo(obj2.endPoint, comp);
                }
                return 1;
            }
            if (obj2 != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Uses F#'s generic comparer for the points; any instance sorts after null.
        /// </summary>
        public int CompareTo(PointsLib.TwoDEdge obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = this.startPoint.CompareTo(obj.startPoint, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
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
            return this.CompareTo((PointsLib.TwoDEdge)obj);
        }

        /// <summary>
        /// End point is folded first and then start, so reversing an edge usually changes its hash.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int i2 = 0;
                i2 = -1640531527 + (this.endPoint.GetHashCode(comp) + (((i2) << 6) + ((i2) >> 2)));
                i2 = -1640531527 + (this.startPoint.GetHashCode(comp) + (((i2) << 6) + ((i2) >> 2)));
                return i2;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Passes comp to the point comparisons, unlike the typed Equals, which uses the points'
        /// own Equals.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                PointsLib.TwoDEdge a = obj as PointsLib.TwoDEdge;
                if (a != null)
                {
                    if (this.startPoint.Equals(a.startPoint, comp))
                    {
                        return this.endPoint.Equals(a.endPoint, comp);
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
                    if (this.startPoint.Equals(obj.startPoint))
                    {
                        return this.endPoint.Equals(obj.endPoint);
                    }
                    return false;
                }
                return false;
            }
            return (object)obj == null;
        }

        /// <summary>
        /// Any argument of another type, or null, gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            PointsLib.TwoDEdge a = obj as PointsLib.TwoDEdge;
            if (a != null)
            {
                return this.Equals(a);
            }
            return false;
        }
    }
}
