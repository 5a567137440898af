/*
 * Equality comparers for 3D coordinates, triangles and colours, plus a wrapper that orders 2D
 * points by X and then Y. The comparers test fields or vertices pairwise and build their hash
 * codes from the same values through Hashing.fromSeq, so values they call equal get equal hashes.
 * The triangle comparers test vertices with F# generic equality. Lexigraphic2D also gives
 * Distinct, which removes points that share both X and Y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Collections.Concurrent;
using PointsLib.Triangulations;
using System.Drawing;

namespace PointsLib
{
    /// <summary>
    /// Coordinates match only on exact double equality of X, Y and Z, with no tolerance, so values
    /// that differ by rounding count as distinct.
    /// </summary>
    [Serializable()]
    public class Coordinate3DEqualityComparer<T> : IEqualityComparer<T> where T : I3DCoordinate
    {
        bool IEqualityComparer<T>.Equals(T first, T second)
        {
            return first.X == second.X &&
                   first.Y == second.Y &&
                   first.Z == second.Z;
        }

        int IEqualityComparer<T>.GetHashCode(T coordinate)
        {
            // Hashes the list [X; Y; Z], the same fields and order that Equals compares.
            var seq = FSharpList<double>.Cons(coordinate.X, FSharpList<double>.Cons(coordinate.Y, FSharpList<double>.Cons(coordinate.Z, FSharpList<double>.Empty)));

            return Hashing.fromSeq<FSharpList<double>, double>(seq);
        }
    }


    /// <summary>
    /// Triangles match only when each vertex equals the vertex in the same slot, so (a,b,c) and
    /// (b,c,a) differ.
    /// </summary>
    [Serializable()]
    public class TriangleCornerRefEqualityComparer<T> : IEqualityComparer<T> where T : ITriangle
    {
        bool IEqualityComparer<T>.Equals(T first, T second)
        {
            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex1,second.Vertex1) &&
                   Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex2, second.Vertex2) &&
                   Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex3, second.Vertex3);
        }

        int IEqualityComparer<T>.GetHashCode(T triangle)
        {
            var seq = FSharpList<I3DCoordinate>.Cons(triangle.Vertex1, FSharpList<I3DCoordinate>.Cons(triangle.Vertex2, FSharpList<I3DCoordinate>.Cons(triangle.Vertex3, FSharpList<I3DCoordinate>.Empty)));

            return Hashing.fromSeq<FSharpList<I3DCoordinate>, I3DCoordinate>(seq);
        }
    }


    /// <summary>
    /// Triangles match when their vertex orders are cyclic rotations of one another. (a,b,c)
    /// matches (a,b,c), (c,a,b) and (b,c,a), but not the reversed (a,c,b).
    /// </summary>
    [Serializable()]
    public class TriangleRotationsRefEqComparer<T> : IEqualityComparer<T> where T : ITriangle
    {
        bool IEqualityComparer<T>.Equals(T first, T second)
        {
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex1, second.Vertex1) &&
                   Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex2, second.Vertex2) &&
                   Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex3, second.Vertex3))
            {
                return true;
            }
            // Matches when second is first rotated, e.g. first (a,b,c) against second (c,a,b).
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex1, second.Vertex2) && 
                Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex2, second.Vertex3) && 
                Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex3, second.Vertex1))
            {
                return true;
            }
            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex1, second.Vertex3) && 
                   Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex2, second.Vertex1) && 
                   Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(first.Vertex3, second.Vertex2);
        }

        /// <summary>
        /// Sums the hashes of all three rotations of the vertex list. Any rotated triangle yields
        /// the same three lists, so Equals-equal triangles get equal hashes.
        /// </summary>
        int IEqualityComparer<T>.GetHashCode(T triangle)
        {
            var seq = FSharpList<I3DCoordinate>.Cons(triangle.Vertex1, FSharpList<I3DCoordinate>.Cons(triangle.Vertex2, FSharpList<I3DCoordinate>.Cons(triangle.Vertex3, FSharpList<I3DCoordinate>.Empty)));
            var seq2 = FSharpList<I3DCoordinate>.Cons(triangle.Vertex2, FSharpList<I3DCoordinate>.Cons(triangle.Vertex3, FSharpList<I3DCoordinate>.Cons(triangle.Vertex1, FSharpList<I3DCoordinate>.Empty)));
            var seq3 = FSharpList<I3DCoordinate>.Cons(triangle.Vertex3, FSharpList<I3DCoordinate>.Cons(triangle.Vertex1, FSharpList<I3DCoordinate>.Cons(triangle.Vertex2, FSharpList<I3DCoordinate>.Empty)));
            return Hashing.fromSeq<FSharpList<I3DCoordinate>, I3DCoordinate>(seq) + Hashing.fromSeq<FSharpList<I3DCoordinate>, I3DCoordinate>(seq2) + Hashing.fromSeq<FSharpList<I3DCoordinate>, I3DCoordinate>(seq3);
        }
    }

    [Serializable()]
    public class ColourEqualityComparer : IEqualityComparer<Color>
    {

        /// <summary>
        /// Colours match when all four channels are equal, whatever their names or known-colour
        /// status.
        /// </summary>
        bool IEqualityComparer<Color>.Equals(Color firstcolour, Color secondcolour)
        {
            if (firstcolour.A == secondcolour.A &&
                firstcolour.R == secondcolour.R &&
                firstcolour.B == secondcolour.B &&
                firstcolour.G == secondcolour.G)
                return true;
            return false;
        }

        int IEqualityComparer<Color>.GetHashCode(Color colour)
        {
            // Channels are stored as A, R, B, G, so the hash covers the same four values Equals
            // checks.
            var argb = new byte[4];
            argb[0] = colour.A;
            argb[1] = colour.R;
            argb[2] = colour.B;
            argb[3] = colour.G;
            return Hashing.fromSeq<FSharpList<byte>, byte>(
                    FSharpList<byte>.Cons(argb[0],
                    FSharpList<byte>.Cons(argb[1],
                    FSharpList<byte>.Cons(argb[2],
                    FSharpList<byte>.Cons(argb[3],
                    FSharpList<byte>.Empty)))));
        }
    }

    [Serializable()]
    public partial class Lexigraphic2D : IComparable, IComparable<Lexigraphic2D>
    {
        /// <summary>
        /// The wrapped point whose X and Y decide the order and equality.
        /// </summary>
        internal I2DCoordinate point;

        /// <summary>
        /// Orders by X, then by Y: (1,5) comes before (2,0), and (2,1) comes before (2,3). If X is
        /// NaN on either side, neither test holds and the result is 1.
        /// </summary>
        public int CompareTo(Lexigraphic2D other)
        {
            if (this.point.X < other.point.X)
                return -1;
            else if (this.point.X == other.point.X)
            {
                if (this.point.Y == other.point.Y)
                    return 0;
                if (this.point.Y < other.point.Y)
                    return -1;
                return 1;
            }
            return 1;
        }

        /// <summary>
        /// Equal only to another Lexigraphic2D with the same X and Y; null or any other type gives
        /// false.
        /// </summary>
        public override bool Equals(object other)
        {
            var otherco = other as Lexigraphic2D;
            if (otherco != null)
            {
                var castother = otherco as Lexigraphic2D;
                if (this.point.X == castother.point.X &&
                    this.point.Y == castother.point.Y)
                { return true; }
                return false;
            }
            return false;
        }

        /// <summary>
        /// F# DistinctBy keys each point by a Lexigraphic2D wrapper and yields the first point for
        /// each key, in input order and lazily.
        /// </summary>
        public static IEnumerable<T> Distinct<T>(IEnumerable<T> points) where T : I2DCoordinate
        {
            return Microsoft.FSharp.Collections.SeqModule.DistinctBy(FSharpFunc<T, Lexigraphic2D>.FromConverter(p => new Lexigraphic2D(p)), points);
        }

        /// <summary>
        /// Needs the exact type Lexigraphic2D, so a subclass instance throws; a null argument fails
        /// at GetType.
        /// </summary>
        int IComparable.CompareTo(object other)
        {
            if (other.GetType().Equals(typeof(Lexigraphic2D)))
                return this.CompareTo((Lexigraphic2D)other);
            else
                throw new ArgumentException("other has wrong type");
        }

    }

}
