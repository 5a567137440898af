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
        /// Depth-first nearest-neighbour search that feeds candidate split points into
        /// boxForFarnesses. It first descends into the child on the query's side, then visits the
        /// far child only when the splitting plane lies closer than the current cutoff.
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
                    var tree1 = (BinaryTree<Tuple<VectorNd,int>>.Node)tree;
                    // With only one child present, it is searched and there is no far side to
                    // consider.
                    if (tree1.Item3.IsEmpty)
                    {
                        first = tree1.Item1;
                        second = BinaryTree<Tuple<VectorNd,int>>.Empty;
                    }
                    else
                    {
                        if (tree1.Item1.IsEmpty)
                        {
                            first = tree1.Item3;
                            second = BinaryTree<Tuple<VectorNd,int>>.Empty;
                        }
                        else
                        {
                            int axis = tree1.Item2.Item2;
                            // A split value greater than the query's coordinate puts the query on
                            // the Item1 side, which is searched first.
                            if (splitPoint[axis] - point[axis] > 0)
                            {
                                first = tree1.Item1;
                                second = tree1.Item3;
                            }
                            else
                            {
                                first = tree1.Item3;
                                second = tree1.Item1;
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
                // Offered after the near side, so the box cutoff has usually tightened before the
                // plane test.
                boxForFarnesses.AddConditional(splitPoint);
                bool flag;
                if (tree is BinaryTree<Tuple<VectorNd,int>>.Node)
                {
                    var tree2 = (BinaryTree<Tuple<VectorNd,int>>.Node)tree;
                    if (tree2.Item1.IsEmpty || tree2.Item3.IsEmpty)
                    {
                        flag = false;
                    }
                    else
                    {
                        var axis = tree2.Item2.Item2;
                        var splitPoint1 = tree2.Item2.Item1;
                        var diff = splitPoint1[axis] - point[axis];
                        // Squared distance from the query to the splitting plane. For example,
                        // with split 5 and query 3, 4 < cutoff decides whether the far side can
                        // hold a closer point.
                        flag = diff * diff < boxForFarnesses.EntryCutoff();
                    }
                }
                else
                {
                    flag = false;
                }
                if (flag)
                {
                    // The far side is taken by looping instead of recursing, which keeps the
                    // recursion depth down to the near-side descents.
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
