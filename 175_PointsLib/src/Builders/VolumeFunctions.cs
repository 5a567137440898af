/*
 * Function objects used while measuring volumes. One path joins each triangle with a segment
 * volume's centre through TetrahedronFromTriangle, and TetrahedronVolume then reads each
 * tetrahedron's volume. Another path works against a plane. PlaneProjectionSplit pairs each point
 * with a point computed from the owning volume's plane, PointAssociationMapper packs the resulting
 * triple into a PointAssco, and AssociationDistanceSquared reads a squared magnitude from it.
 * TriangleVolumeSelector hands each triangle to the plane volume's own triVolume, and the
 * remaining members build 2D points from two doubles or curry a two-string function.
 */
using System;
using Microsoft.FSharp.Core;
using MathsLib;
using PointsLib;
using PointsLib.Maths;
using PointsLib.Triangulations;
using PointsLib.Volumes;

// ReSharper disable once CheckNamespace
namespace Builders
{
    internal static partial class VolumeFunctions
    {
        /// <summary>
        /// Subtracts the fourth vertex from v, giving the vector from vertex4 to v; for v = (3, 4,
        /// 5) and vertex4 = (1, 1, 1) the result is (2, 3, 4).
        /// </summary>
        internal static Vector3d DifferenceFromVertex4(Teteraheadron @this, I3DCoordinate v)
        {
            Vector3d a = v.AsVector3d();
            Vector3d b = @this.vertex4.AsVector3d();
            return a - b;
        }

        [Serializable]
        internal sealed class Point2DFactory : OptimizedClosures.FSharpFunc<double, double, I2DCoordinate>
        {
            /// <summary>
            /// Stateless, so a single shared instance is reused.
            /// </summary>
            internal static readonly VolumeFunctions.Point2DFactory Instance = new VolumeFunctions.Point2DFactory();
            [System.Diagnostics.DebuggerNonUserCode]
            internal Point2DFactory()
            {
            }
            public override I2DCoordinate Invoke(double x, double y)
            {
                // The two arguments become the point's coordinates in x, y order.
                return Point2D.Create(x, y);
            }
        }
        #region TetarhedronToPlane
        [Serializable]
        internal sealed class TetrahedronFromTriangle : Microsoft.FSharp.Core.FSharpFunc<ITriangle, Teteraheadron>
        {
            /// <summary>
            /// Must be set before Invoke. Only its centre is read, and that centre is shared by
            /// every tetrahedron built here.
            /// </summary>
            public TertaheadralSegmentVolume @this;

            public override Teteraheadron Invoke(ITriangle tri)
            {
                // The triangle's vertices keep their order as the first three tetrahedron
                // vertices, and the centre is passed last.
                return new Teteraheadron(tri.Vertex1, tri.Vertex2, tri.Vertex3, this.@this.centre);
            }
        }

        [Serializable]
        internal sealed class TetrahedronVolume : Microsoft.FSharp.Core.FSharpFunc<Teteraheadron, double>
        {
            internal static readonly VolumeFunctions.TetrahedronVolume Instance = new VolumeFunctions.TetrahedronVolume();

            [System.Diagnostics.DebuggerNonUserCode]
            internal TetrahedronVolume()
            {
            }

            public override double Invoke(Teteraheadron tetra)
            {
                // Reads the tetrahedron's own Volume, so a sequence of tetrahedra can be mapped to
                // numbers.
                return tetra.Volume;
            }
        }

        [Serializable]
        internal sealed class Point2DBuilder : OptimizedClosures.FSharpFunc<double, double, I2DCoordinate>
        {
            internal static readonly VolumeFunctions.Point2DBuilder Instance = new VolumeFunctions.Point2DBuilder();

            [System.Diagnostics.DebuggerNonUserCode]
            internal Point2DBuilder()
            {
            }

            public override I2DCoordinate Invoke(double x, double y)
            {
                return Point2D.Create(x, y);
            }
        }

        [Serializable]
        internal sealed class TriangleVolumeSelector : Microsoft.FSharp.Core.FSharpFunc<ITriangle, double>
        {
            /// <summary>
            /// Must be set before Invoke. The per-triangle volume rule lives in triVolume on this
            /// object, so this selector returns whatever that method computes.
            /// </summary>
            public TrianglesToPlaneVolume @this;

            public override double Invoke(ITriangle tri)
            {
                return this.@this.triVolume(tri);
            }
        }

        [Serializable]
        internal sealed class ComposedStringFunction : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ComposedStringFunction(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.inner = inner;
            }

            public override string Invoke(string secondArgument)
            {
                // Passes the second string unchanged to the function captured from the first step.
                return this.inner.Invoke(secondArgument);
            }
        }

        [Serializable]
        internal sealed class StringCurryFunction : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> outer;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringCurryFunction(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
            {
                this.outer = outer;
            }

            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string firstArgument)
            {
                // Applies outer to the first string right away and keeps the returned function,
                // which is only called once the second string arrives. Invoking this with a and
                // then b therefore gives outer(a)(b).
                Microsoft.FSharp.Core.FSharpFunc<string, string> partialResult = this.outer.Invoke(firstArgument);
                return new VolumeFunctions.ComposedStringFunction(partialResult);
            }
        }

        [Serializable]
        internal sealed class PlaneProjectionSplit : Microsoft.FSharp.Core.FSharpFunc<I3DCoordinate, Tuple<I3DCoordinate, I3DCoordinate, Vector3d>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public TrianglesToPlaneVolume @this;

            public override Tuple<I3DCoordinate, I3DCoordinate, Vector3d> Invoke(I3DCoordinate x)
            {
                // The plane is read on each call, so the owning volume's current plane is used.
                Plane plane = this.@this.plane;
                // x and the point that crossingPoint1 computes from x and the plane's normalised
                // normal are handed to akp, which builds the returned triple of two points and a
                // vector.
                return VolumeFunctions.akp(x, plane.crossingPoint1<I3DCoordinate>(x, plane.normalisedNormal));
            }
        }

        [Serializable]
        internal sealed class PointAssociationMapper : Microsoft.FSharp.Core.FSharpFunc<I3DCoordinate, PointsLib.Volumes.PointAssco>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<I3DCoordinate, Tuple<I3DCoordinate, I3DCoordinate, Vector3d>> func1;

            [System.Diagnostics.DebuggerNonUserCode]
            internal PointAssociationMapper(Microsoft.FSharp.Core.FSharpFunc<I3DCoordinate, Tuple<I3DCoordinate, I3DCoordinate, Vector3d>> func1)
            {
                this.func1 = func1;
            }

            public override PointAssco Invoke(I3DCoordinate x)
            {
                // The triple's items become the PointAssco constructor arguments in the same
                // order.
                Tuple<I3DCoordinate, I3DCoordinate, Vector3d> parts = this.func1.Invoke(x);
                return new PointAssco(parts.Item1, parts.Item2, parts.Item3);
            }
        }

        [Serializable]
        internal sealed class AssociationDistanceSquared : Microsoft.FSharp.Core.FSharpFunc<PointAssco, double>
        {
            internal static readonly VolumeFunctions.AssociationDistanceSquared Instance = new VolumeFunctions.AssociationDistanceSquared();

            [System.Diagnostics.DebuggerNonUserCode]
            internal AssociationDistanceSquared()
            {
            }

            public override double Invoke(PointAssco pa)
            {
                // Using the squared magnitude skips a square root. Comparing squared lengths
                // orders associations the same way as comparing lengths, since both are
                // non-negative.
                return pa.ajm.SqMagnitude;
            }
        }
        #endregion
    }
}
