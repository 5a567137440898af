/*
 * Collects every tree point whose squared distance to the query, as given by the supplied length
 * function, is below sqRadius. Hits are prepended onto an accumulated list. Each node first
 * descends into the child on the query's side, then tests its own point, then moves to the other
 * child only when the squared gap to the split plane is below sqRadius. The far-side step runs as
 * another pass of the loop, with the grown list as the new accumulator.
 */
using Microsoft.FSharp.Core;
using MathsLib;
using MathsLib.DataStructures;
using Microsoft.FSharp.Collections;
using System;
using static Builders.KdTreeFunctions;
namespace Builders
{
    internal static partial class KdTreeFunctions
    {
        /// <summary>
        /// neighbours is the list so far, and the result is that list with new hits in front,
        /// latest found first; pass an empty list to get only the points in range. sqRadius is
        /// squared, so a radius of 3 needs 9. The test is strict, so points at exactly the radius
        /// are left out.
        /// </summary>
        internal static FSharpList<VectorNd> RadiusSearch(FSharpFunc<VectorNd,double> squareLength, VectorNd point, double sqRadius, BinaryTree<Tuple<VectorNd,int>> tree, FSharpList<VectorNd> neighbours)
        {
            while (true)
            {
                // An empty subtree adds nothing, so the accumulator is returned unchanged.
                if (tree.IsEmpty)
                {
                    return neighbours;
                }
                BinaryTree<Tuple<VectorNd,int>> first = null;
                BinaryTree<Tuple<VectorNd,int>> second = null;
                if (tree is BinaryTree<Tuple<VectorNd,int>>.Node)
                {
                    var descentNode = (BinaryTree<Tuple<VectorNd,int>>.Node)tree;
                    // For one-sided nodes, only the non-empty child is searched on the near pass.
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
                            VectorNd splitPoint = descentNode.Item2.Item1;
                            // A query coordinate below the split goes to Item1 first; a tie or a
                            // larger coordinate goes to Item3.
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
                // The near side gets the incoming accumulator, so its hits are already in
                // nearSideFound when this node's point is tested.
                var nearSideFound = RadiusSearch(squareLength, point, sqRadius, first, neighbours);
                FSharpList<VectorNd> found;
                // A node is added whenever its point lies within the radius, including nodes
                // with two empty children.
                if (tree is BinaryTree<Tuple<VectorNd,int>>.Node && squareLength.Invoke(point - ((BinaryTree<Tuple<VectorNd,int>>.Node)tree).Item2.Item1) < sqRadius)
                {
                    found = FSharpList<VectorNd>.Cons(((BinaryTree<Tuple<VectorNd,int>>.Node)tree).Item2.Item1, nearSideFound);
                }
                else
                {
                    found = nearSideFound;
                }
                bool searchFarSide;
                if (tree is BinaryTree<Tuple<VectorNd,int>>.Node)
                {
                    var farTestNode = (BinaryTree<Tuple<VectorNd,int>>.Node)tree;
                    // With Item1 empty, the only child was already searched as first. With Item3
                    // empty, second is Empty, and the next pass returns found at the emptiness
                    // check.
                    if (farTestNode.Item1.IsEmpty)
                    {
                        searchFarSide = false;
                    }
                    else
                    {
                        var axis = farTestNode.Item2.Item2;
                        var splitPoint = farTestNode.Item2.Item1;
                        var diff = splitPoint[axis] - point[axis];
                        // Example: split x 5, query x 3 and sqRadius 9 give a gap of 2, squared 4,
                        // which is below 9, so the far child is searched. A query at x 1 gives 16
                        // and the far child is skipped.
                        searchFarSide = diff * diff < sqRadius;
                    }
                }
                else
                {
                    searchFarSide = false;
                }
                if (searchFarSide)
                {
                    // Continues with the far child and carries found along, so the near-side and
                    // node hits are kept.
                    tree = second;
                    neighbours = found;
                }
                else
                {
                    return found;
                }
            }
        }
    }
}
