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
        /// Collects every split point whose squared distance from point is below sqRadius,
        /// prepending matches to neighbours. The bound is strict, so points exactly at the radius
        /// are excluded.
        /// </summary>
        internal static FSharpList<VectorNd> RadiusSearch(FSharpFunc<VectorNd,double> squareLength, VectorNd point, double sqRadius, BinaryTree<Tuple<VectorNd,int>> tree, FSharpList<VectorNd> neighbours)
        {
            while (true)
            {
                if (tree.IsEmpty)
                {
                    return neighbours;
                }
                BinaryTree<Tuple<VectorNd,int>> first = null;
                BinaryTree<Tuple<VectorNd,int>> second = null;
                if (tree is BinaryTree<Tuple<VectorNd,int>>.Node)
                {
                    var tree1 = (BinaryTree<Tuple<VectorNd,int>>.Node)tree;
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
                            VectorNd splitPoint = tree1.Item2.Item1;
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
                var neighbours1 = RadiusSearch(squareLength, point, sqRadius, first, neighbours);
                FSharpList<VectorNd> neighbours2;
                // A node is added whenever its point lies within the radius, including nodes
                // with two empty children.
                if (tree is BinaryTree<Tuple<VectorNd,int>>.Node && squareLength.Invoke(point - ((BinaryTree<Tuple<VectorNd,int>>.Node)tree).Item2.Item1) < sqRadius)
                {
                    neighbours2 = FSharpList<VectorNd>.Cons(((BinaryTree<Tuple<VectorNd,int>>.Node)tree).Item2.Item1, neighbours1);
                }
                else
                {
                    neighbours2 = neighbours1;
                }
                var neighbours3 = neighbours2;
                bool g;
                if (tree is BinaryTree<Tuple<VectorNd,int>>.Node)
                {
                    var tree1 = (BinaryTree<Tuple<VectorNd,int>>.Node)tree;
                    // With Item1 empty, second is always Empty here, so there is nothing further
                    // to visit.
                    if (tree1.Item1.IsEmpty)
                    {
                        g = false;
                    }
                    else
                    {
                        var axis = tree1.Item2.Item2;
                        var splitPoint = tree1.Item2.Item1;
                        var diff = splitPoint[axis] - point[axis];
                        // The far side is visited only if the splitting plane lies inside the
                        // radius. For example, a plane 2 away with sqRadius 9 gives 4 < 9, so it
                        // is searched.
                        g = diff * diff < sqRadius;
                    }
                }
                else
                {
                    g = false;
                }
                if (g)
                {
                    tree = second;
                    neighbours = neighbours3;
                }
                else
                {
                    return neighbours3;
                }
            }
        }
    }
}
