/*
 * Builds k-d trees over VectorNd points of one dimension, optionally giving each node a box.
 * makeKDTree checks every vector's length and passes an array to BuildKDTree. BuildKDTree splits
 * recursively around a pivot on the axis that projectionChooser picks for each depth.
 * makeBoxedKDTree annotates that tree with merged singleton cuboids, then flattens each node into
 * a (pivot, axis, cuboid) triple.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Quotations;

using System;
using System.Collections.Generic;
using System.Linq;

using MathsLib;
using MathsLib.Geometry;
using PointsLib.Utility;

namespace MathsLib.DataStructures
{
	public static class KDTrees
	{

		/// <summary>
		/// Each node stores its pivot and split axis, and single-point leaves store -1 as the axis.
		/// Example on axis 0 with points 1, 3, 5 and pivot 3: low is {1, 3}, high is {5}, and the
		/// pivot is filtered out of low, giving node (3, 0) with leaves 1 and 5.
		/// </summary>
		internal static BinaryTree<Tuple<VectorNd,int>> 
			BuildKDTree(FSharpFunc<int,int> projectionChooser, 
				   FSharpFunc<int,FSharpFunc<VectorNd[],VectorNd>> pivotStrategy, 
				   VectorNd[] pointarray, int n)
		{
			if (pointarray != null && pointarray.Length == 0)
				return BinaryTree<Tuple<VectorNd,int>>.Empty;
			else if (pointarray != null && pointarray.Length == 1)
                return BinaryTree<Tuple<VectorNd, int>>.NewNode(
                        BinaryTree<Tuple<VectorNd, int>>.Empty,
                        new Tuple<VectorNd, int>(pointarray[0], -1),
                        BinaryTree<Tuple<VectorNd, int>>.Empty);
            int y = projectionChooser.Invoke(n);
			// pivotStrategy is curried: it takes the axis first, then the points.
			var anchor = FSharpFunc<int, VectorNd[]>.InvokeFast(pivotStrategy, y, pointarray);
            var pivotposition = anchor[y];
            bool pivotRemoved = false;
            // Points tying the pivot on axis y go low; only strictly greater ones go high.
            FSharpFunc<VectorNd, bool> lessThanPivot = 
					FuncConvert.FromFunc((VectorNd a) => a[y] <= pivotposition);
            // The captured flag drops only the first element equal to the anchor, so duplicate
            // points keep their extra copies in the low subtree.
            FSharpFunc<VectorNd, bool> differfromPivot = 
					FuncConvert.FromFunc((VectorNd a) => {
						if (!pivotRemoved && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(a, anchor))
						{
							pivotRemoved = true;
							return false;
						}
						return true;
					});
			var partition = ArrayModule.Parallel.Partition<VectorNd>(lessThanPivot, pointarray);
			VectorNd[] low = partition.Item1;
			VectorNd[] high = partition.Item2;
			VectorNd[] Worklow = ArrayModule.Filter<VectorNd>(differfromPivot, low);
			return BinaryTree<Tuple<VectorNd,int>>.NewNode(
				  BuildKDTree(projectionChooser, pivotStrategy, Worklow, n + 1),
				  new Tuple<VectorNd, int>(anchor, y),
				  BuildKDTree(projectionChooser, pivotStrategy, high, n + 1));
                    }


		public static BinaryTree<Tuple<VectorNd,int>> makeKDTree(int dimension, 
				FSharpFunc<int, int> projectionChooser, 
				FSharpFunc<int,FSharpFunc<VectorNd[],VectorNd>> pivotStrategy, IEnumerable<VectorNd> vectors)
		{
			// Any vector whose Count differs raises an argument exception naming the vectors
			// parameter.
			if(!SeqModule.ForAll<VectorNd>(FuncConvert.FromFunc((VectorNd vec) => vec.Count == dimension), vectors))
				ReflectionUtils.raiseReflectiveArgumentException<Unit>(
					FSharpExpr.ValueWithName<IEnumerable<VectorNd>>(vectors, "vectors"), 
					"Dimension does not match");
			return KDTrees.BuildKDTree(projectionChooser, pivotStrategy, SeqModule.ToArray(vectors), 0);
		}

        public static BinaryTree<Tuple<VectorNd,int,NDimensionalCuboid>> makeBoxedKDTree(int dimension,
				FSharpFunc<int, int> projectionChooser, 
				FSharpFunc<int,FSharpFunc<VectorNd[],VectorNd>> pivotStrategy, IEnumerable<VectorNd> vectors)
		{
			var kdTree = makeKDTree(dimension, projectionChooser, pivotStrategy, vectors);
            // Flattens each annotated node ((pivot, axis), cuboid) into a (pivot, axis, cuboid)
            // triple.
            return BinaryTrees.map<Tuple<Tuple<VectorNd,int>,NDimensionalCuboid>,Tuple<VectorNd,int,NDimensionalCuboid>>
				(FuncConvert.FromFunc((Tuple<Tuple<VectorNd,int>,NDimensionalCuboid> boxedNode) => {
					Tuple<VectorNd, int> pivotAndAxis = boxedNode.Item1;
                    NDimensionalCuboid cuboid = boxedNode.Item2;
                    return new Tuple<VectorNd,int,NDimensionalCuboid>(
                        pivotAndAxis.Item1, pivotAndAxis.Item2, cuboid);
				}), 
					5, 
					BinaryTrees.annotate<Tuple<VectorNd,int>,NDimensionalCuboid>(
							FuncConvert.FromFunc((Tuple<VectorNd,int> pivotAndAxis) => {
									var vec = pivotAndAxis.Item1;
									return NDimensionalCuboid.Singleton(vec);
							}),
							new NDimensionalCuboid(
								ArrayModule.Create<Interval>(
                                    dimension, 
                                    new Interval(Double.PositiveInfinity, Double.NegativeInfinity))),
							FuncConvert.FromFunc((NDimensionalCuboid cuboid, NDimensionalCuboid other) => {
								if (other.dim == cuboid.dim)
									return new NDimensionalCuboid(ArrayModule.Map2<Interval, Interval, Interval>(
										FuncConvert.FromFunc((Interval first, Interval second) => {
		                                    return new Interval(Math.Min(first.Start,second.Start),Math.Max(first.End,second.End));
		                                }),
										cuboid.intervalsArray, other.intervalsArray));
								return ReflectionUtils.raiseReflectiveArgumentException<NDimensionalCuboid>(
									FSharpExpr.ValueWithName<NDimensionalCuboid>(other, "other"),
									"Dimension does not match");
							})).Invoke(5).Invoke(kdTree));
		}
	
	}
}
