using System;
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using MathsLib.Geometry;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Quotations;
using PointsLib.Utility;
using BoxTree = MathsLib.DataStructures.BinaryTree<System.Tuple<MathsLib.VectorNd, int, MathsLib.Geometry.NDimensionalCuboid>>;

namespace PointsLib.DataStructures
{
    public static class KDForests
    {
        /// <summary>
        /// This walks from the given node to a leaf, queueing each skipped sibling with its box
        /// distance to the point. The points on the walked path are not added to any neighbour
        /// queue here.
        /// </summary>
        internal static void trackDown(FSharpFunc<NDimensionalCuboid, FSharpFunc<VectorNd, double>> boxDist, BoxTree boxTree, SharedPQImperative<BoxTree> PQ, VectorNd point)
        {
            var tree = boxTree;
            // Compare the point with the value held at the node
            while (tree is BoxTree.Node a)
            {
                var finaleftbox = a.Item1;
                var finarightbox = a.Item3;
                var currentVal = a.Item2.Item1;
                int dim = a.Item2.Item2;
                BoxTree minBoxSplit;
                BoxTree maxBoxSplit;
                // A point equal to the split value on this dimension goes to the right branch.
                if (point[dim] < currentVal[dim])
                {
                    minBoxSplit = finaleftbox;
                    maxBoxSplit = finarightbox;
                }
                else
                {
                    minBoxSplit = finarightbox;
                    maxBoxSplit = finaleftbox;
                }

                // Empty siblings are never queued, so every entry in the queue is a node.
                if (maxBoxSplit is BoxTree.Node b)
                {
                    var box0 = b.Item2.Item3;
                    // The distance is negated so that a nearer box gets a larger priority and its
                    // branch is taken from the shared queue before farther ones.
                    PQ.Push(maxBoxSplit, -boxDist.Invoke(box0).Invoke(point));
                }

                tree = minBoxSplit;
            }
        }

        internal static IEnumerable<VectorNd> approxNNFromPQ(FSharpFunc<NDimensionalCuboid, FSharpFunc<VectorNd, double>> boxdist, FSharpFunc<VectorNd, FSharpFunc<VectorNd, double>> pointDist, // parameters to the tree search
            int maxNumberOfLeaves, // number of leaves to look for
            int numberOfNeighbours, // number of neighbours the user is interested in
            SharedPQImperative<BoxTree> treeQueue, // the queue of nodes from the trees (and corresponding boxes) to search (this is mutated in place)
            VectorNd point) // the point we want to search neighbours to
        {
            if (numberOfNeighbours < 0)
                ReflectionUtils.raiseReflectiveArgumentException<Unit>(FSharpExpr.ValueWithName(numberOfNeighbours, "numberOfNeighbours"), "Number of neighbours cannot be negative");
            if (maxNumberOfLeaves < 0)
                ReflectionUtils.raiseReflectiveArgumentException<Unit>(FSharpExpr.ValueWithName(maxNumberOfLeaves, "maxNumberOfLeaves"), "Max number of leaves cannot be negative");
            // 1. Build local priority queue to place distances to neighbour
            var neighbourQ = SmallestNImperative<VectorNd>.Create(FuncConvert.FromFunc<VectorNd, double>(otherpoint => pointDist.Invoke(point).Invoke(otherpoint)), numberOfNeighbours);
            // 2. Iterate down the tree pulling off the shared PQ.
            var set = new HashSet<VectorNd>();
            var remainingLeaves = maxNumberOfLeaves; // Reduces how many leaves left to find
            while (true)
            {
                // 1. Pop off the queue the next leaf and search there for neighbours
                // 2. Now iterate down the tree, via the leftTree/right squeue, until we reach the leaf. node. Place the other tree on the queue
                var treeBoxPair = treeQueue.Pop();
                // The pop comes before the budget check, so once the leaf count reaches zero one
                // popped node is dropped. With maxNumberOfLeaves of 0, no node is examined and the
                // result is empty.
                if (remainingLeaves < 1)
                    break;
                if (treeBoxPair == null) // Some trees in forest may return null
                    break;
                if (!(treeBoxPair.Value is BoxTree.Node tree))
                {
                    ReflectionUtils.raiseReflectiveArgumentException<Unit>(FSharpExpr.ValueWithName(treeQueue, "treeQueue"), "There should not be empty nodes in the priority queue");
                    break;
                }

                var leftTree = tree.Item1;
                var rightTree = tree.Item3;
                var currentPointAsVectorNd = tree.Item2.Item1; // point at node
                // A node counts towards the leaf budget only when both of its children are empty.
                bool isLeaf = leftTree.Equals(BoxTree.Empty) && rightTree.Equals(BoxTree.Empty);

                // Trees in a forest can hold equal points, so the set stops the same vector from
                // being offered to the neighbour queue twice.
                if (!set.Contains(currentPointAsVectorNd))
                {
                    neighbourQ.ConditionalAdd(currentPointAsVectorNd);
                    set.Add(currentPointAsVectorNd);
                }

                if (isLeaf)
                {
                    remainingLeaves = remainingLeaves - 1;
                }
                else
                {
                    // A node is rebuilt from the popped node's children and value so that
                    // trackDown descends from here. Its nearer child is followed and its farther
                    // child is queued.
                    var currentNode = BoxTree.NewNode(leftTree, new Tuple<VectorNd, int, NDimensionalCuboid>(tree.Item2.Item1, tree.Item2.Item2, tree.Item2.Item3), rightTree);
                    trackDown(boxdist, currentNode, treeQueue, point);
                }
            }

            return neighbourQ.Drain();
        }

        public static IEnumerable<T> approximateNN<T>(
            FSharpFunc<NDimensionalCuboid, FSharpFunc<VectorNd, double>> box, // distance from cuboid to point
            FSharpFunc<VectorNd, FSharpFunc<VectorNd, double>> pointDist, // distance from a point to another
            int maxNumberOfLeaves, // number of leaves to look for
            KDForest<T> searchForest, // the combined forests to search
            int numberOfNeighbours, // number of neighbours the user is interested in
            T point) // the point we want to search neighbours to
        {
            var treeQueue = new SharedPQImperative<BoxTree>(); // create shared priority queue
            // The search runs on the embedded vector, and line 125 maps the vectors found back to
            // items through the forest's indexer.
            var pointAsVectorNd = searchForest.Embedding.Invoke(point);
            var trees = searchForest.Trees.Select(tree => ExtraTopLevelOperators.DefaultAsyncBuilder.Delay(FuncConvert.FromFunc<Unit, FSharpAsync<Unit>>(_ =>
                {
                    trackDown(box, tree, treeQueue, pointAsVectorNd); // loop in parallel down all the trees and place the other trees on the priority queue
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Return<Unit>(null);
                }))).ToArray();
            // Every tree is descended before any pop happens, so the queue holds the skipped
            // branches of all trees at once; pushes from the parallel descents all go into the
            // same queue.
            FSharpAsync.RunSynchronously(FSharpAsync.Parallel(trees), null, null);
            var approxNeighbours = approxNNFromPQ(box, pointDist, maxNumberOfLeaves, numberOfNeighbours, treeQueue, pointAsVectorNd);
            return approxNeighbours.Select(fsv => searchForest[fsv]);
        }
    }
}
