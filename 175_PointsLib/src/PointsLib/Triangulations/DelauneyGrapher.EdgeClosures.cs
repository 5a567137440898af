/*
 * Splits triangulation edges into three sets around a rectangle. These sets are first-box edges,
 * wall-crossing edges and second-box edges, held in that order as a tuple of F# sets.
 * EdgeSetPartitioner is the core step. It tests one edge's endpoints against the box, toggles the
 * edge in the chosen set, and hands the updated set to a replacer that rebuilds the triple with
 * only that slot changed. BothEndsInFirstBox and EdgeTouchesBox apply the same two endpoint tests
 * as standalone predicates. The BeginOrConsecutive members add a two-item case and read-only views
 * of case fields, and the remaining classes only capture a tree, an edge or nothing.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using MathsLib.DataStructures.SignPostTrees;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using PointsLib.PlanarGeometry;
using static PointsLib.Circumcircles;
using EdgeSet = Microsoft.FSharp.Collections.FSharpSet<PointsLib.Circumcircles.TriangulationEdge>;
using EdgeSetTriple = System.Tuple<Microsoft.FSharp.Collections.FSharpSet<PointsLib.Circumcircles.TriangulationEdge>, Microsoft.FSharp.Collections.FSharpSet<PointsLib.Circumcircles.TriangulationEdge>, Microsoft.FSharp.Collections.FSharpSet<PointsLib.Circumcircles.TriangulationEdge>>;

namespace PointsLib.Triangulations;

internal static partial class DelauneyGrapher
{
    #region Structs/Extensions, etc

    internal abstract partial class BeginOrConsecutive<a>
    {
        internal partial class Consecutive : BeginOrConsecutive<a>
        {
            /// <summary>
            /// DynamicDependency tells the trimmer to keep the public and non-public fields and
            /// properties of every BeginOrConsecutive&lt;&gt; instantiation alive along with this
            /// constructor.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BeginOrConsecutive<>))]
            [DebuggerNonUserCode]
            internal Consecutive(a item1, a item2)
            {
                this.item1 = item1;
                this.item2 = item2;
            }

            /// <summary>
            /// The mapping marks Item1 as field 0 of case 1, and Item2 below as field 1 of case 1.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            internal a @Item1
            {
                [DebuggerNonUserCode]
                get { return this.item1; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            internal a @Item2
            {
                [DebuggerNonUserCode]
                get { return this.item2; }
            }
        }

        /// <summary>
        /// BeginCase wraps an existing Begin instance and exposes its single stored item read-only;
        /// it never copies or changes the wrapped object.
        /// </summary>
        [SpecialName]
        internal class BeginCase
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal BeginOrConsecutive<a>.Begin _obj;
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BeginOrConsecutive<>))]
            [DebuggerNonUserCode]
            public BeginCase(BeginOrConsecutive<a>.Begin obj)
            {
                this._obj = obj;
            }
            /// <summary>
            /// Field 0 of case 0, so Begin is the first case and Consecutive the second.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public a Item
            { [DebuggerNonUserCode] get { return this._obj.item; } }
        }

        /// <summary>
        /// ConsecutiveCase is the matching view over a Consecutive, reading both of its stored
        /// items.
        /// </summary>
        [SpecialName]
        internal class ConsecutiveCase
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal BeginOrConsecutive<a>.Consecutive _obj;
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BeginOrConsecutive<>))]
            [DebuggerNonUserCode]
            public ConsecutiveCase(BeginOrConsecutive<a>.Consecutive obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public a Item1
            { [DebuggerNonUserCode] get { return this._obj.item1; } }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public a Item2
            { [DebuggerNonUserCode] get { return this._obj.item2; } }
        }
    }
    #endregion

    [Serializable]
    internal sealed partial class SignPostTreeLookup : FSharpFunc<BeginOrConsecutive<TwoDEdge>, FSharpOption<Tuple<TwoDEdge, BeginOrConsecutive<TwoDEdge>>>>
    {
        /// <summary>
        /// Tree keyed by triples of rectangle, orientation and rectangle with Bare2DPoint values,
        /// captured at construction.
        /// </summary>
        public SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, Bare2DPoint> tree;

        [DebuggerNonUserCode]
        internal SignPostTreeLookup(SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, Bare2DPoint> tree)
        {
            this.tree = tree;
        }
    }

    [Serializable]
    internal sealed class BothEndsInFirstBox : FSharpFunc<TriangulationEdge, bool>
    {
        /// <summary>
        /// Box whose half-open test decides membership; set once by the constructor.
        /// </summary>
        public RectilinearRectangle firstbox;

        [DebuggerNonUserCode]
        internal BothEndsInFirstBox(RectilinearRectangle firstbox)
        {
            this.firstbox = firstbox;
        }

        public override bool Invoke(TriangulationEdge triEdge)
        {
            // Only Generic edges carry endpoints, so any other edge kind is never counted as lying
            // inside the box.
            if (triEdge is not TriangulationEdge.Generic generic) { return false; }
            var edge = generic.item;
            // Both endpoints must pass; an edge with one end inside and one outside yields false.
            return isInHalfOpen(firstbox, edge.startPoint) && isInHalfOpen(firstbox, edge.endPoint);
        }
    }

    [Serializable]
    internal sealed class EdgeTouchesBox : FSharpFunc<TriangulationEdge, bool>
    {
        /// <summary>
        /// Box used by the isInBox endpoint test.
        /// </summary>
        public RectilinearRectangle firstbox;

        [DebuggerNonUserCode]
        internal EdgeTouchesBox(RectilinearRectangle firstbox)
        {
            this.firstbox = firstbox;
        }

        public override bool Invoke(TriangulationEdge triEdge)
        {
            // Unlike BothEndsInFirstBox, a non-Generic edge counts as touching, matching
            // EdgeSetPartitioner, which files such edges as wall-crossing.
            if (triEdge is not TriangulationEdge.Generic generic) { return true; }
            var edge = generic.item;
            // One endpoint inside is enough, so an edge wholly inside the box also returns true
            // here.
            return isInBox(firstbox, edge.startPoint) || isInBox(firstbox, edge.endPoint);
        }
    }

    [Serializable]
    internal sealed partial class PointToTriangle : FSharpFunc<Bare2DPoint, FSharpOption<Triangle2DRecord>>
    {
        /// <summary>
        /// Edge captured at construction for use when a point is mapped to a triangle.
        /// </summary>
        public TwoDEdge edge;

        [DebuggerNonUserCode]
        internal PointToTriangle(TwoDEdge edge)
        {
            this.edge = edge;
        }
    }

    /// <summary>
    /// Receives an updated wall-crossing set and returns the triple with the captured first-box and
    /// second-box sets unchanged around it.
    /// </summary>
    [Serializable]
    internal sealed class WallCrossingReplacer : FSharpFunc<EdgeSet, FSharpOption<EdgeSetTriple>>
    {
        public EdgeSet secondBoxEdges;
        public EdgeSet firstBoxEdges;

        [DebuggerNonUserCode]
        internal WallCrossingReplacer(EdgeSet secondBoxEdges, EdgeSet firstBoxEdges)
        {
            this.secondBoxEdges = secondBoxEdges;
            this.firstBoxEdges = firstBoxEdges;
        }

        public override FSharpOption<EdgeSetTriple> Invoke(EdgeSet newWallCrossingEdges)
        {
            // Tuple order is first-box, wall-crossing, second-box; swapping positions here would
            // misfile every later edge.
            return FSharpOption<EdgeSetTriple>.Some(new EdgeSetTriple(firstBoxEdges, newWallCrossingEdges, secondBoxEdges));
        }
    }

    /// <summary>
    /// Receives an updated first-box set; used when the edge lies wholly inside the box.
    /// </summary>
    [Serializable]
    internal sealed class SecondBoxEdgeReplacer : FSharpFunc<EdgeSet, FSharpOption<EdgeSetTriple>>
    {
        public EdgeSet wallCrossingEdges;
        public EdgeSet secondBoxEdges;

        [DebuggerNonUserCode]
        internal SecondBoxEdgeReplacer(EdgeSet wallCrossingEdges, EdgeSet secondBoxEdges)
        {
            this.wallCrossingEdges = wallCrossingEdges;
            this.secondBoxEdges = secondBoxEdges;
        }

        public override FSharpOption<EdgeSetTriple> Invoke(EdgeSet newFirstBoxEdges)
        {
            // The new set goes in slot one, keeping the captured wall-crossing and second-box
            // sets.
            return FSharpOption<EdgeSetTriple>.Some(new EdgeSetTriple(newFirstBoxEdges, wallCrossingEdges, secondBoxEdges));
        }
    }

    /// <summary>
    /// Builds the same triple as WallCrossingReplacer; EdgeSetPartitioner uses this one for Generic
    /// edges that touch the box.
    /// </summary>
    [Serializable]
    internal sealed class WallCrossingReplacerAlt : FSharpFunc<EdgeSet, FSharpOption<EdgeSetTriple>>
    {
        public EdgeSet secondBoxEdges;
        public EdgeSet firstBoxEdges;

        [DebuggerNonUserCode]
        internal WallCrossingReplacerAlt(EdgeSet secondBoxEdges, EdgeSet firstBoxEdges)
        {
            this.secondBoxEdges = secondBoxEdges;
            this.firstBoxEdges = firstBoxEdges;
        }

        public override FSharpOption<EdgeSetTriple> Invoke(EdgeSet newWallCrossingEdges)
        {
            return FSharpOption<EdgeSetTriple>.Some(new EdgeSetTriple(firstBoxEdges, newWallCrossingEdges, secondBoxEdges));
        }
    }

    /// <summary>
    /// Receives an updated second-box set; used for Generic edges with neither endpoint in the box.
    /// </summary>
    [Serializable]
    internal sealed class SecondBoxEdgeReplacerAlt : FSharpFunc<EdgeSet, FSharpOption<EdgeSetTriple>>
    {
        public EdgeSet wallCrossingEdges;
        public EdgeSet firstBoxEdges;

        [DebuggerNonUserCode]
        internal SecondBoxEdgeReplacerAlt(EdgeSet wallCrossingEdges, EdgeSet firstBoxEdges)
        {
            this.wallCrossingEdges = wallCrossingEdges;
            this.firstBoxEdges = firstBoxEdges;
        }

        public override FSharpOption<EdgeSetTriple> Invoke(EdgeSet newSecondBoxEdges)
        {
            // Only slot three changes; the other two sets are passed through as captured.
            return FSharpOption<EdgeSetTriple>.Some(new EdgeSetTriple(firstBoxEdges, wallCrossingEdges, newSecondBoxEdges));
        }
    }

    /// <summary>
    /// Holds one edge and the box, and folds that edge into a triple of edge sets.
    /// </summary>
    [Serializable]
    internal sealed class EdgeSetPartitioner : FSharpFunc<EdgeSetTriple, FSharpOption<EdgeSetTriple>>
    {
        public RectilinearRectangle firstbox;
        public TriangulationEdge triEdge;

        [DebuggerNonUserCode]
        internal EdgeSetPartitioner(RectilinearRectangle firstbox, TriangulationEdge triEdge)
        {
            this.firstbox = firstbox;
            this.triEdge = triEdge;
        }

        /// <summary>
        /// The test order matters: the both-ends test runs first, because a wholly inside edge
        /// would also pass the touch test. With a box holding (1,1) and (2,2) but not (9,9), an
        /// edge (1,1)-(2,2) goes to the first-box set, (1,1)-(9,9) to wall-crossing, and one with
        /// neither end inside to the second-box set.
        /// </summary>
        public override FSharpOption<EdgeSetTriple> Invoke(EdgeSetTriple edgeSets)
        {
            // Unpacking follows the tuple order first-box, wall-crossing, second-box, which every
            // replacer rebuilds in the same order.
            var wallCrossingEdges = edgeSets.Item2;
            var secondBoxEdges = edgeSets.Item3;
            var firstBoxEdges = edgeSets.Item1;

            // Only Generic edges have endpoints to test; every other edge kind falls through to
            // the wall-crossing set below.
            if (triEdge is TriangulationEdge.Generic generic)
            {
                var edge = generic.item;
                if (isInHalfOpen(firstbox, edge.startPoint) && isInHalfOpen(firstbox, edge.endPoint))
                {
                    // The edge is toggled in the first-box set, and maybe.Bind passes toggle's
                    // resulting option to the replacer, which rebuilds the triple around the new
                    // set.
                    return maybe.Bind<EdgeSet, EdgeSetTriple>(toggle(triEdge, firstBoxEdges),
                        new SecondBoxEdgeReplacer(wallCrossingEdges, secondBoxEdges));
                }

                // Reached only when the edge is not wholly inside, so passing here means at least
                // one end is in the box while the edge is not fully contained.
                if (isInBox(firstbox, edge.startPoint) || isInBox(firstbox, edge.endPoint))
                {
                    return maybe.Bind<EdgeSet, EdgeSetTriple>(toggle(triEdge, wallCrossingEdges),
                        new WallCrossingReplacerAlt(secondBoxEdges, firstBoxEdges));
                }

                // Neither endpoint is in the box, so the edge belongs to the second-box set.
                return maybe.Bind<EdgeSet, EdgeSetTriple>(toggle(triEdge, secondBoxEdges),
                    new SecondBoxEdgeReplacerAlt(wallCrossingEdges, firstBoxEdges));
            }

            // Non-Generic edges are always filed as wall-crossing, whatever the box.
            return maybe.Bind<EdgeSet, EdgeSetTriple>(toggle(triEdge, wallCrossingEdges),
                new WallCrossingReplacer(secondBoxEdges, firstBoxEdges));
        }
    }

    [Serializable]
    internal sealed partial class EdgePartitionFactory : FSharpFunc<EdgeSetTriple, FSharpOption<EdgeSetTriple>>
    {
        /// <summary>
        /// The constructor captures nothing, so this function object depends only on the triple it
        /// is given.
        /// </summary>
        [DebuggerNonUserCode]
        internal EdgePartitionFactory()
        {
        }
    }
}
