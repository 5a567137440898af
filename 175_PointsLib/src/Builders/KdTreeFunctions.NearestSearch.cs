/*
 * Searches a k-d tree whose nodes each hold a split vector and its axis, and feeds candidates into
 * a box of nearest points. At each node it first descends into the child on the query's side of
 * the split, then offers the node's own vector to the box. It visits the other child only when the
 * split plane is closer than the box's current cutoff. The far-side visit runs as another pass of
 * the loop instead of a recursive call.
 */
using Microsoft.FSharp.Core;
using MathsLib;
using MathsLib.DataStructures;
using PointsLib.DataStructures;
using System;
using static Builders.KdTreeFunctions;
namespace Builders
{
    internal static partial class KdTreeFunctions
    {
        /// <summary>
        /// Fills the box in place and returns nothing. The squared axis gap below is compared
        /// directly with EntryCutoff, so the cutoff is treated as a squared distance.
        /// </summary>
        internal static void CollectNearest(VectorNd point, SmallestNImperative<VectorNd> boxForFarnesses, BinaryTree<Tuple<VectorNd,int>> tree)
        {
            do
            {
                if (!(tree is BinaryTree<Tuple<VectorNd,int>>.Node))
                {
                    return;
                }
                var node = ((BinaryTree<Tuple<VectorNd,int>>.Node)tree);
                var splitPoint = node.Item2.Item1;
                BinaryTree<Tuple<VectorNd,int>> first = null;
                BinaryTree<Tuple<VectorNd,int>> second = null;
                if (tree is BinaryTree<Tuple<VectorNd,int>>.Node)
                {
                    var descentNode = (BinaryTree<Tuple<VectorNd,int>>.Node)tree;
                    // When only one child is non-empty, that child is searched and there is no far
                    // side.
                    if (descentNode.Item3.IsEmpty)
                    {
                        first = descentNode.Item1;
                        second = BinaryTree<Tuple<VectorNd,int>>.Empty;
                    }
                    else
                    {
                        if (descentNode.Item1.IsEmpty)
                        {
                            first = descentNode.Item3;
                            second = BinaryTree<Tuple<VectorNd,int>>.Empty;
                        }
                        else
                        {
                            int axis = descentNode.Item2.Item2;
                            // A query coordinate below the split goes to Item1 first, otherwise to
                            // Item3. An exact tie goes to Item3.
                            if (splitPoint[axis] - point[axis] > 0)
                            {
                                first = descentNode.Item1;
                                second = descentNode.Item3;
                            }
                            else
                            {
                                first = descentNode.Item3;
                                second = descentNode.Item1;
                            }
                        }
                    }
                }
                else
                {
                    first = BinaryTree<Tuple<VectorNd,int>>.Empty;
                    second = BinaryTree<Tuple<VectorNd,int>>.Empty;
                }
                CollectNearest(point, boxForFarnesses, first);
                // The node's vector is offered after the near subtree and before the far-side
                // test, so that test sees a cutoff that already reflects both.
                boxForFarnesses.AddConditional(splitPoint);
                bool searchFarSide;
                if (tree is BinaryTree<Tuple<VectorNd,int>>.Node)
                {
                    var farTestNode = (BinaryTree<Tuple<VectorNd,int>>.Node)tree;
                    if (farTestNode.Item1.IsEmpty || farTestNode.Item3.IsEmpty)
                    {
                        searchFarSide = false;
                    }
                    else
                    {
                        var axis = farTestNode.Item2.Item2;
                        var nodeSplitPoint = farTestNode.Item2.Item1;
                        var diff = nodeSplitPoint[axis] - point[axis];
                        // Example: split x 5 and query x 3 give a gap of 2, squared 4, so the far
                        // child is visited only if 4 is below the cutoff.
                        searchFarSide = diff * diff < boxForFarnesses.EntryCutoff();
                    }
                }
                else
                {
                    searchFarSide = false;
                }
                if (searchFarSide)
                {
                    // Loops on the far child instead of recursing into it.
                    tree = second;
                }
                else
                {
                    break;
                }
            }
            while (true);
        }
    }
}
