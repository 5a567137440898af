/*
 * Function objects that subclass the F# function types, each storing the values it needs and
 * passing them to helper functions of this partial class. The edge steps move a triple of edge
 * sets through processEdge and turn a missing result into a Fail that carries the edge at fault.
 * The triangle tests check an optional triangle against an optional stop edge. The wall steps
 * unpack tuple arguments for the triangle and collection generators. Two stateless singletons
 * merge PassFail triangle sets and flag points that have a NaN coordinate.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace PointsLib.Triangulations {
    using MathsLib.DataStructures.BinaryTrees;
    using MathsLib.DataStructures.SignPostTrees;
    using static PointsLib.Circumcircles;
    using static PointsLib.Triangles2D;

    internal static partial class DelauneyGrapher {

        /// <summary>
        /// Continuation for the bind in EdgeProcessor. It rebuilds the triple in its original order
        /// (first, second, third) and always wraps it in Some. The locals are read out of order,
        /// but the tuple is built in the original order, so no element is swapped.
        /// </summary>
        internal sealed class EdgePartitionFactory : FSharpFunc<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>,
            FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>>> {

            /// <summary>
            /// The closure is stateless, so one shared instance serves every bind.
            /// </summary>
            internal static readonly EdgePartitionFactory Instance = new EdgePartitionFactory();

            public override FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>>
            Invoke(Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>> edgeSets) {
                FSharpSet<TriangulationEdge> second = edgeSets.Item2;
                FSharpSet<TriangulationEdge> third = edgeSets.Item3;
                FSharpSet<TriangulationEdge> first = edgeSets.Item1;
                return FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>>.Some(
                    new Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>(first, second, third));
            }
        }

        /// <summary>
        /// Holds a box and one edge, so a single processEdge call can be passed around as a
        /// one-argument function over an optional triple of edge sets.
        /// </summary>
        internal sealed class EdgeProcessor : FSharpFunc<FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>>,
            FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>>> {

            public RectilinearRectangle firstbox;
            public TriangulationEdge edge;

            internal EdgeProcessor(RectilinearRectangle firstbox, TriangulationEdge edge) {
                this.firstbox = firstbox;
                this.edge = edge;
            }

            public override FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>>
            Invoke(FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>> maybeedgecollections) {
                // The incoming option goes straight to processEdge. Its optional result is then
                // bound to the repackaging continuation, so a None from processEdge stays None.
                return maybe.Bind<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>,
                    Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>>(
                    processEdge(firstbox, maybeedgecollections, edge), EdgePartitionFactory.Instance);
            }
        }

        /// <summary>
        /// Two-argument step over edges, shaped for a fold: the state is a PassFail whose Pass
        /// holds the edge-set triple and whose Fail holds a TwoDEdge. The box is captured once and
        /// reused for every edge.
        /// </summary>
        internal sealed class BoxEdgeStep : OptimizedClosures.FSharpFunc<
            Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>,
            TriangulationEdge,
            Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>> {

            public RectilinearRectangle firstbox;

            internal BoxEdgeStep(RectilinearRectangle firstbox) {
                this.firstbox = firstbox;
            }

            public override Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>
            Invoke(Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge> state, TriangulationEdge edge) {
                // Only a Pass state is worked on. Any other state is returned unchanged at the
                // end, so after one edge fails, later edges in the same fold are skipped and the
                // first failing edge is kept.
                if (state is Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>.Pass pass) {
                    var edgeSets = pass.item;
                    // The sets are wrapped in Some because the edge processor takes an option.
                    var maybeEdgeSets = FSharpOption<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>>.Some(edgeSets);
                    var processed = CreateEdgeProcessor(firstbox, edge).Invoke(maybeEdgeSets);
                    // F# represents None as null, so this test catches processEdge giving no
                    // result.
                    if (processed == null) {
                        // The failure records this edge, converted by asEdge, so a caller can tell
                        // which edge stopped the fold.
                        return Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>.NewFail(asEdge(edge));
                    }
                    return Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>.NewPass(processed.Value);
                }
                return state;
            }
        }

        /// <summary>
        /// Tests whether a triangle's edge list, taken from edges, contains the stored edge. The
        /// result is always Some, so any None comes only from the option being bound.
        /// </summary>
        internal sealed class TriangleEdgeMatcher<TTriangle> : FSharpFunc<TTriangle, FSharpOption<bool>> where TTriangle : I2DTriangle {

            public TwoDEdge untiledge;

            internal TriangleEdgeMatcher(TwoDEdge untiledge) {
                this.untiledge = untiledge;
            }

            public override FSharpOption<bool> Invoke(TTriangle triangle) {
                FSharpList<TwoDEdge> triangleEdges = edges(triangle);
                // The stored edge is passed as both of the first two arguments to
                // ListContainsEdge.
                return FSharpOption<bool>.Some(ListContainsEdge<TwoDEdge>(untiledge, untiledge, triangleEdges));
            }
        }

        /// <summary>
        /// Holds an optional triangle and, for each edge given, binds it to a new matcher for that
        /// edge.
        /// </summary>
        internal sealed class TriangleBinder<TTriangle> : FSharpFunc<TwoDEdge, FSharpOption<bool>> where TTriangle : I2DTriangle {

            public FSharpOption<TTriangle> maybetri;

            internal TriangleBinder(FSharpOption<TTriangle> maybetri) {
                this.maybetri = maybetri;
            }

            public override FSharpOption<bool> Invoke(TwoDEdge untiledge) {
                return maybe.Bind<TTriangle, bool>(maybetri, new TriangleEdgeMatcher<TTriangle>(untiledge));
            }
        }

        /// <summary>
        /// Wraps MaybeUntiledEdgeMatches as an F# predicate over optional triangles, with the
        /// optional stop edge fixed when the object is built.
        /// </summary>
        internal sealed class UntilEdgeTest<TTriangle> : FSharpFunc<FSharpOption<TTriangle>, bool> where TTriangle : I2DTriangle {

            public FSharpOption<TwoDEdge> maybeUntilEdge;

            internal UntilEdgeTest(FSharpOption<TwoDEdge> maybeUntilEdge) {
                this.maybeUntilEdge = maybeUntilEdge;
            }

            public override bool Invoke(FSharpOption<TTriangle> maybetri) {
                return MaybeUntiledEdgeMatches<TTriangle>(maybeUntilEdge, maybetri);
            }
        }

        /// <summary>
        /// A plain holder, not an F# function. It keeps the optional stop edge so that predicates
        /// for different triangle types can be made from it later.
        /// </summary>
        internal sealed class UntilEdgeFilter {

            public FSharpOption<TwoDEdge> maybeUntilEdge;

            public UntilEdgeFilter(FSharpOption<TwoDEdge> maybeUntilEdge) {
                this.maybeUntilEdge = maybeUntilEdge;
            }

            /// <summary>
            /// Each call builds a new UntilEdgeTest for the triangle type asked for; all of them
            /// share the same stored option.
            /// </summary>
            internal FSharpFunc<FSharpOption<TTriangle>, bool> DirectInvoke<TTriangle>() where TTriangle : I2DTriangle {
                return new UntilEdgeTest<TTriangle>(maybeUntilEdge);
            }
        }

        /// <summary>
        /// Step whose type has the shape of an unfold generator. The state is a pair of (edge-set
        /// PassFail, triangle set); a Some result pairs an output PassFail, whose middle set holds
        /// triangles, with the next state. The orientation type stays generic and is fixed by the
        /// caller.
        /// </summary>
        internal sealed class WallTriangleStep<TOrientation> : FSharpFunc<
            Tuple<Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>, FSharpSet<Triangle2DRecord>>,
            FSharpOption<Tuple<
                Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<Triangle2DRecord>, FSharpSet<TriangulationEdge>>, TwoDEdge>,
                Tuple<Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>, FSharpSet<Triangle2DRecord>>>>> {

            public FSharpOption<TwoDEdge> maybeUntilEdge;
            /// <summary>
            /// Tree whose keys are (rectangle, orientation, rectangle) tuples over Bare2DPoint. It
            /// is handed unchanged to wallTriangleGenerator on every step.
            /// </summary>
            public SignPostTree<Tuple<RectilinearRectangle, TOrientation, RectilinearRectangle>, PlanarGeometry.Bare2DPoint> tree;
            public RectilinearRectangle firstbox;

            internal WallTriangleStep(FSharpOption<TwoDEdge> maybeUntilEdge,
                SignPostTree<Tuple<RectilinearRectangle, TOrientation, RectilinearRectangle>, PlanarGeometry.Bare2DPoint> tree,
                RectilinearRectangle firstbox) {
                this.maybeUntilEdge = maybeUntilEdge;
                this.tree = tree;
                this.firstbox = firstbox;
            }

            public override FSharpOption<Tuple<
                Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<Triangle2DRecord>, FSharpSet<TriangulationEdge>>, TwoDEdge>,
                Tuple<Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>, FSharpSet<Triangle2DRecord>>>>
            Invoke(Tuple<Expressions.PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>, FSharpSet<Triangle2DRecord>> edgeStateAndTriangles) {
                var edgeState = edgeStateAndTriangles.Item1;
                FSharpSet<Triangle2DRecord> triangles = edgeStateAndTriangles.Item2;
                // The second type argument fixes the generator's edge type to TwoDEdge.
                return wallTriangleGenerator<TOrientation, TwoDEdge>(maybeUntilEdge, tree, firstbox, edgeState, triangles);
            }
        }

        /// <summary>
        /// Unpacks a (tree, edge set, depth) tuple and returns the HowToSplit value from
        /// wallCollectionGenerator. The orientation is fixed here to RectilinearOrientation, unlike
        /// the generic wall step.
        /// </summary>
        internal sealed class WallCollectionSplitter : FSharpFunc<
            Tuple<SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, PlanarGeometry.Bare2DPoint>, FSharpSet<TriangulationEdge>, int>,
            HowToSplit<Tuple<SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, PlanarGeometry.Bare2DPoint>, FSharpSet<TriangulationEdge>, int>,
                Expressions.PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>>> {

            public FSharpOption<TwoDEdge> maybeUntilEdge;

            internal WallCollectionSplitter(FSharpOption<TwoDEdge> maybeUntilEdge) {
                this.maybeUntilEdge = maybeUntilEdge;
            }

            public override HowToSplit<Tuple<SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, PlanarGeometry.Bare2DPoint>, FSharpSet<TriangulationEdge>, int>,
                Expressions.PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>>
            Invoke(Tuple<SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, PlanarGeometry.Bare2DPoint>, FSharpSet<TriangulationEdge>, int> treeEdgesAndDepth) {
                var tree = treeEdgesAndDepth.Item1;
                FSharpSet<TriangulationEdge> triangleedge = treeEdgesAndDepth.Item2;
                int depth = treeEdgesAndDepth.Item3;
                // Only the optional stop edge is stored in the closure; the tree, edges and depth
                // arrive with each call.
                return wallCollectionGenerator<RectilinearOrientation>(maybeUntilEdge, tree, triangleedge, depth);
            }
        }

        /// <summary>
        /// Stateless two-argument combiner that merges PassFail triangle sets through union, usable
        /// where results are reduced pairwise.
        /// </summary>
        internal sealed class PassFailSetUnion : OptimizedClosures.FSharpFunc<
            Expressions.PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>,
            Expressions.PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>,
            Expressions.PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>> {

            internal static readonly PassFailSetUnion Instance = new PassFailSetUnion();

            internal PassFailSetUnion() {
            }

            public override Expressions.PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge> Invoke(
                Expressions.PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge> pfSet1,
                Expressions.PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge> pfSet2) {
                return union<Triangle2DRecord, TwoDEdge>(pfSet1, pfSet2);
            }
        }

        /// <summary>
        /// Predicate that is true when either coordinate is NaN.
        /// </summary>
        internal sealed class NaNPointFilter : FSharpFunc<PlanarGeometry.Bare2DPoint, bool> {

            internal static readonly NaNPointFilter Instance = new NaNPointFilter();

            internal NaNPointFilter() {
            }

            public override bool Invoke(PlanarGeometry.Bare2DPoint point) {
                // X is checked first and returns at once. For example, (NaN, 1) gives true without
                // reading Y, (1, NaN) gives true from the Y test, and (1, 2) gives false.
                if (double.IsNaN(point.XValue)) {
                    return true;
                }
                return System.Double.IsNaN(point.YValue);
            }
        }

    }

}
