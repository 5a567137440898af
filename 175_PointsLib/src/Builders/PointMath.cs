/*
 * Converts a coordinate's spherical angles from radians to degrees and computes the median X, Y or
 * Z over a point set's records. Each axis has a selector, an F# function object shared through one
 * Instance, which the matching median closure passes to SeqModule.SortBy. The median closures read
 * records from the ContainerPointSet3D held in their @this field, so that field must be set before
 * Invoke runs. Odd counts return the coordinate of the single middle point, and even counts hand
 * the two middle points to a helper of PointMath.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using LocalisationLib;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PointsLib;

namespace Builders
{
    internal static partial class PointMath
    {
        internal static double ThetaToDegrees<T>(T pt) where T : I3DCoordinate
        {
            // Multiplies by 180/π, so an angle of π/2 radians gives 90.
            return pt.Theta.InRadians * 180.0 / Math.PI;
        }

        internal static double ThetaToDegreesAlt<T>(T pt) where T : I3DCoordinate
        {
            return pt.Theta.InRadians * 180.0 / Math.PI;
        }

        internal static double PhiToDegrees<T>(T pt) where T : I3DCoordinate
        {
            // Same conversion for the Phi angle, so π radians gives 180.
            return pt.Phi.InRadians * 180.0 / Math.PI;
        }

        internal static double PhiToDegreesAlt<T>(T pt) where T : I3DCoordinate
        {
            return pt.Phi.InRadians * 180.0 / Math.PI;
        }

        [Serializable]
        internal sealed class XSelector<T> : FSharpFunc<T, double> where T : I3DCoordinate
        {
            internal XSelector()
            {
            }

            public override double Invoke(T pt)
            {
                return pt.X;
            }

            /// <summary>
            /// One shared instance per point type is reused by every X median instead of allocating
            /// a new selector.
            /// </summary>
            internal static readonly XSelector<T> Instance = new XSelector<T>();
        }

        [Serializable]
        internal sealed class MedianX2<T> : FSharpFunc<Unit, double> where T : I3DCoordinate
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ContainerPointSet3D<T> @this;

            public override double Invoke(Unit unitVar)
            {
                IEnumerable<T> pts = @this.records;
                FSharpFunc<T, double> selector = XSelector<T>.Instance;
                // Checked first, so an empty set fails with the localised message rather than
                // inside the sort or Head.
                if (SeqModule.IsEmpty(pts))
                {
                    throw new InvalidOperationException(Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
                }

                // Length walks the records once, and the sort below walks them again.
                int n = SeqModule.Length(pts);
                if (n % 2 == 0)
                {
                    IEnumerable<T> sortedEven = SeqModule.SortBy(selector, pts);
                    // Keeping the first n/2+1 sorted points and then skipping n/2-1 leaves the two
                    // middle ones, so for n = 4 that is indices 1 and 2.
                    IEnumerable<T> nearEndEven = SeqModule.Truncate(n / 2 + 1, sortedEven);
                    // Those two middle points go to arr, whose result is returned.
                    return PointMath.arr(SeqModule.Skip(n / 2 - 1, nearEndEven));
                }

                IEnumerable<T> sorted = SeqModule.SortBy(selector, pts);
                IEnumerable<T> nearEnd = SeqModule.Truncate(n / 2 + 1, sorted);
                // For odd n the window shrinks to the single point at index n/2, so with n = 5 it
                // truncates to 3, skips 2 and leaves index 2.
                T centre = SeqModule.Head(SeqModule.Skip(n / 2, nearEnd));
                return centre.X;
            }
        }

        [Serializable]
        internal sealed class YSelector<T> : FSharpFunc<T, double> where T : I3DCoordinate
        {
            internal YSelector()
            {
            }

            public override double Invoke(T pt)
            {
                return pt.Y;
            }

            internal static readonly YSelector<T> Instance = new YSelector<T>();
        }

        [Serializable]
        internal sealed class MedianY2<T> : FSharpFunc<Unit, double> where T : I3DCoordinate
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ContainerPointSet3D<T> @this;

            public override double Invoke(Unit unitVar)
            {
                IEnumerable<T> pts = @this.records;
                FSharpFunc<T, double> selector = YSelector<T>.Instance;
                if (SeqModule.IsEmpty(pts))
                {
                    throw new InvalidOperationException(Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
                }

                int n = SeqModule.Length(pts);
                if (n % 2 == 0)
                {
                    IEnumerable<T> sortedEven = SeqModule.SortBy(selector, pts);
                    IEnumerable<T> nearEndEven = SeqModule.Truncate(n / 2 + 1, sortedEven);
                    return PointMath.ars(SeqModule.Skip(n / 2 - 1, nearEndEven));
                }

                IEnumerable<T> sorted = SeqModule.SortBy(selector, pts);
                IEnumerable<T> nearEnd = SeqModule.Truncate(n / 2 + 1, sorted);
                T centre = SeqModule.Head(SeqModule.Skip(n / 2, nearEnd));
                return centre.Y;
            }
        }

        [Serializable]
        internal sealed class ZSelector<T> : FSharpFunc<T, double> where T : I3DCoordinate
        {
            internal ZSelector()
            {
            }

            public override double Invoke(T pt)
            {
                return pt.Z;
            }

            internal static readonly ZSelector<T> Instance = new ZSelector<T>();
        }

        [Serializable]
        internal sealed class MedianZ2<T> : FSharpFunc<Unit, double> where T : I3DCoordinate
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ContainerPointSet3D<T> @this;

            public override double Invoke(Unit unitVar)
            {
                IEnumerable<T> pts = @this.records;
                FSharpFunc<T, double> selector = ZSelector<T>.Instance;
                if (SeqModule.IsEmpty(pts))
                {
                    throw new InvalidOperationException(Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
                }

                int n = SeqModule.Length(pts);
                if (n % 2 == 0)
                {
                    IEnumerable<T> sortedEven = SeqModule.SortBy(selector, pts);
                    IEnumerable<T> nearEndEven = SeqModule.Truncate(n / 2 + 1, sortedEven);
                    return PointMath.art(SeqModule.Skip(n / 2 - 1, nearEndEven));
                }

                IEnumerable<T> sorted = SeqModule.SortBy(selector, pts);
                IEnumerable<T> nearEnd = SeqModule.Truncate(n / 2 + 1, sorted);
                T centre = SeqModule.Head(SeqModule.Skip(n / 2, nearEnd));
                return centre.Z;
            }
        }
    }
}
