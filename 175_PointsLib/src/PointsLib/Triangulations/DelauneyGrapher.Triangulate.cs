/*
 * Splits the incoming triangulation edges down a binary signpost tree of points and collects the
 * triangles built from them. wallCollectionGenerator is the per-node step: it stops at a node with
 * no edges and otherwise hands off to SplitTriangulation. SplitTriangulation divides the node's
 * edges into those kept at the node, those for the left side and those for the right side. It then
 * grows triangles from them with the WallTriangleStep unfolder and passes each child its edge set
 * at depth + 1. CollectBadEdges folds the resulting tree of per-node results into one triangle
 * set, retrying from each failing edge. triangulate checks the input points before building the
 * tree.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static PointsLib.Circumcircles;
using MathsLib.DataStructures;
using PointsLib.Expressions;
using static MathsLib.DataStructures.BinaryTrees;
using static MathsLib.DataStructures.SignPostTrees;
using static PointsLib.PlanarGeometry;

namespace PointsLib.Triangulations
{
    internal static partial class DelauneyGrapher
    {
        internal static HowToSplit<Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int>, PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>> SplitTriangulation<a>(
            FSharpOption<TwoDEdge> maybeUntilEdge,
            SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint> tree,
            FSharpSet<TriangulationEdge> incomingEdges,
            int depth,
            SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint> leftchild,
            SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint> rightchild,
            FSharpOption<Tuple<RectilinearRectangle, a, RectilinearRectangle>> boundaries,
            Unit unitVar)
        {
            // boundaries must be Some here; wallCollectionGenerator only calls this after
            // checking topSignPost is not null.
            var someBoundaries = boundaries;
            var centralRectangle = someBoundaries.Value.Item1;
            // The partition tuple is ordered (kept at this node, left, right), which is why Item1
            // is read last below.
            var partitioned = partition(centralRectangle, incomingEdges);
            var leftEdges = partitioned.Item2;
            var rightEdges = partitioned.Item3;
            var remainingIncomingEdges = partitioned.Item1;

            // On Pass this holds (edges for the left child, triangles found at this node, edges
            // for the right child); on Fail it holds the edge at which wall building stopped.
            PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<Triangle2DRecord>, FSharpSet<TriangulationEdge>>, TwoDEdge> wallResult;

            // With no left edges no wall is built, so the node contributes no triangles and the
            // left child receives the edges partition kept at this node.
            if (Operators.Equals(leftEdges, SetModule.Empty<TriangulationEdge>()))
            {
                var emptyWalls = SetModule.Empty<Triangle2DRecord>();
                wallResult = PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<Triangle2DRecord>, FSharpSet<TriangulationEdge>>, TwoDEdge>.NewPass(
                    new Tuple<FSharpSet<TriangulationEdge>, FSharpSet<Triangle2DRecord>, FSharpSet<TriangulationEdge>>(remainingIncomingEdges, emptyWalls, rightEdges));
            }
            else
            {
                // The unfold starts from the partitioned edge sets and an empty triangle set, and
                // the last generated value is the final outcome; Seq.last throws if
                // WallTriangleStep yields nothing.
                var wallStates = SeqModule.Unfold(
                    new WallTriangleStep<a>(maybeUntilEdge, tree, centralRectangle),
                    new Tuple<PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>, FSharpSet<Triangle2DRecord>>(
                        PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>, TwoDEdge>.NewPass(
                            new Tuple<FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>, FSharpSet<TriangulationEdge>>(remainingIncomingEdges, leftEdges, rightEdges)),
                        SetModule.Empty<Triangle2DRecord>()));
                wallResult = SeqModule.Last(wallStates);
            }

            Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int> leftChildInput;
            PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge> nodeResult;
            Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int> rightChildInput;
            // On Pass the children get the edge sets left by wall building, not the ones from the
            // first partition.
            if (wallResult is PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<Triangle2DRecord>, FSharpSet<TriangulationEdge>>, TwoDEdge>.Pass wallPass)
            {
                var wallTriangles = wallPass.item.Item2;
                rightEdges = wallPass.item.Item3;
                leftEdges = wallPass.item.Item1;
                leftChildInput = new Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int>(leftchild, leftEdges, depth + 1);
                nodeResult = PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>.NewPass(wallTriangles);
                rightChildInput = new Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int>(rightchild, rightEdges, depth + 1);
            }
            else
            {
                // A failure hands both children empty edge sets, so wallCollectionGenerator
                // returns End for them and the failing edge is the only result this subtree
                // carries.
                var fail = (PassFail<Tuple<FSharpSet<TriangulationEdge>, FSharpSet<Triangle2DRecord>, FSharpSet<TriangulationEdge>>, TwoDEdge>.Fail)wallResult;
                var failedEdge = fail.item;
                leftChildInput = new Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int>(leftchild, SetModule.Empty<TriangulationEdge>(), depth + 1);
                nodeResult = PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>.NewFail(failedEdge);
                rightChildInput = new Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int>(rightchild, SetModule.Empty<TriangulationEdge>(), depth + 1);
            }

            // A negative depth makes the children be processed as Parallel, and zero or positive
            // as Serial; each call passes depth + 1, so a negative starting depth changes to
            // Serial once it reaches zero.
            if (depth < 0)
            {
                return HowToSplit<Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int>, PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>>.NewParallel(leftChildInput, nodeResult, rightChildInput);
            }
            else
            {
                return HowToSplit<Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int>, PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>>.NewSerial(leftChildInput, nodeResult, rightChildInput);
            }
        }

        /// <summary>
        /// Per-node step for walking the signpost tree: End when there is nothing to process,
        /// otherwise a split of the node's edges.
        /// </summary>
        internal static HowToSplit<Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int>, PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>> wallCollectionGenerator<a>(
            FSharpOption<TwoDEdge> maybeUntilEdge,
            SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint> tree,
            FSharpSet<TriangulationEdge> incomingEdges,
            int depth)
        {
            var firstChild = child(DirectionChoice.Left, tree);
            var secondChild = child(DirectionChoice.Right, tree);
            var boundaryInteriors = topSignPost(tree);

            // The empty-edge test comes first, so a leaf with no edges ends quietly; only a leaf
            // that still has edges throws.
            if (!Operators.Equals(incomingEdges, SetModule.Empty<TriangulationEdge>()))
            {
                if (boundaryInteriors == null)
                {
                    throw new InvalidOperationException(" The generator appears to have arrived at a Leaf with edges to processs. This should be impossible.");
                }
            }
            else
            {
                return HowToSplit<Tuple<SignPostTree<Tuple<RectilinearRectangle, a, RectilinearRectangle>, Bare2DPoint>, FSharpSet<TriangulationEdge>, int>, PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>>.End;
            }

            // The unit argument is passed as null and SplitTriangulation does not read it.
            return SplitTriangulation(maybeUntilEdge, tree, incomingEdges, depth, firstChild, secondChild, boundaryInteriors, null);
        }

        /// <summary>
        /// Combines two PassFail sets, with the first failure winning: if both fail, pfSet1's error
        /// is returned and pfSet2's is dropped. Two passes give the set union, so elements present
        /// in both appear once.
        /// </summary>
        internal static PassFail<FSharpSet<a>, b> union<a, b>(PassFail<FSharpSet<a>, b> pfSet1, PassFail<FSharpSet<a>, b> pfSet2)
        {
            if (pfSet1 is PassFail<FSharpSet<a>, b>.Fail)
            {
                var error = ((PassFail<FSharpSet<a>, b>.Fail)(pfSet1)).item;
                return PassFail<FSharpSet<a>, b>.NewFail(error);
            }

            var pass1 = (PassFail<FSharpSet<a>, b>.Pass)pfSet1;
            var set1 = pass1.item;

            if (pfSet2 is PassFail<FSharpSet<a>, b>.Fail)
            {
                var error = ((PassFail<FSharpSet<a>, b>.Fail)(pfSet2)).item;
                return PassFail<FSharpSet<a>, b>.NewFail(error);
            }

            var pass2 = (PassFail<FSharpSet<a>, b>.Pass)pfSet2;
            var set2 = pass2.item;
            return PassFail<FSharpSet<a>, b>.NewPass(SetModule.Union(set1, set2));
        }

        /// <summary>
        /// Delegates to passfail.Bind with SingleElementSetFunc holding the element, so the set is
        /// only reached through Bind.
        /// </summary>
        internal static PassFail<FSharpSet<a>, b> add<a, b>(a element, PassFail<FSharpSet<a>, b> pfSet)
        {
            return passfail.Bind(pfSet, new SingleElementSetFunc<a, b>(element));
        }

        /// <summary>
        /// Retries wall collection until it succeeds or fails on the clockwise starting edge. The
        /// bad-edge list grows at the head, newest first, so the last edge found is first.
        /// </summary>
        internal static PassFail<FSharpSet<Triangle2DRecord>, FSharpList<TwoDEdge>> CollectBadEdges(SignPostTree<Tuple<RectilinearRectangle, RectilinearOrientation, RectilinearRectangle>, Bare2DPoint> signpostTree, FSharpList<TwoDEdge> badedges, FSharpOption<TwoDEdge> maybeedge)
        {
            while (true)
            {
                var wallTree = tryMakeTreeOfWalls(maybeedge, signpostTree);
                // Folding starts from an empty passing set and combines node results with
                // PassFailSetUnion, so the first failure found stands for the whole tree.
                var folded = foldBinary(
                        PassFailSetUnion.Instance,
                        PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>.NewPass(SetModule.Empty<Triangle2DRecord>()),
                        0)
                    .Invoke(wallTree);

                if (folded is PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>.Pass pass)
                {
                    return PassFail<FSharpSet<Triangle2DRecord>, FSharpList<TwoDEdge>>.NewPass(pass.item);
                }

                var badEdge = ((PassFail<FSharpSet<Triangle2DRecord>, TwoDEdge>.Fail)folded).item;
                var startingEdge = makeClockwiseStartingEdge(signpostTree);
                // A failure on the starting edge ends the retries, and that edge is also put at
                // the head of the returned list.
                if (badEdge.Equals(startingEdge, LanguagePrimitives.GenericEqualityComparer))
                {
                    return PassFail<FSharpSet<Triangle2DRecord>, FSharpList<TwoDEdge>>.NewFail(FSharpList<TwoDEdge>.Cons(badEdge, badedges));
                }

                badedges = FSharpList<TwoDEdge>.Cons(badEdge, badedges);
                // The next pass restarts wall building from the edge that just failed.
                maybeedge = FSharpOption<TwoDEdge>.Some(badEdge);
            }
        }

        /// <summary>
        /// Rejects bad input before building the tree: a NaN point is reported before a short list,
        /// so a two-point list with a NaN gets the NaN message.
        /// </summary>
        internal static PassFail<FSharpSet<Triangle2DRecord>, FSharpList<TwoDEdge>> triangulate(FSharpList<Bare2DPoint> points)
        {
            var containsNaN = ListModule.Exists(NaNPointFilter.Instance, points);

            if (containsNaN)
            {
                throw new ArgumentException("the pointset contained NaNs");
            }

            // Three points is the least accepted; for example a list of two points throws here.
            if (points.Length < 3)
            {
                throw new ArgumentException("the pointset contained fewer than 3 points");
            }

            var tree = makeSignpostTree(points);
            return tryTriangulateFromTree(tree);
        }

        /// <summary>
        /// F# function object that tests which side of a median point a point falls on, along the
        /// given orientation.
        /// </summary>
        [Serializable]
        internal sealed class MedianSideTest : FSharpFunc<Bare2DPoint, bool>
        {
            public RectilinearOrientation direction;
            public Bare2DPoint midvalue;

            internal MedianSideTest(RectilinearOrientation direction, Bare2DPoint midvalue)
            {
                this.direction = direction;
                this.midvalue = midvalue;
            }

            /// <summary>
            /// True when the median's ordered pair, built by orderPair, compares greater than or
            /// equal to the point's pair, so a point equal to the median counts as on its side.
            /// </summary>
            public override bool Invoke(Bare2DPoint point)
            {
                return LanguagePrimitives.HashCompare.GenericGreaterOrEqualIntrinsic(orderPair(direction, midvalue), orderPair(direction, point));
            }
        }
    }
}
