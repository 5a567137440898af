/*
 * Builds the F# function values that a k-d tree uses to search itself and to build itself. The
 * static factory methods capture the query point, squared radius or neighbour container and return
 * closures. Accumulators and collectors fold each visited node value into a search state. Prune
 * tests decide from the split direction, the branch and that state whether a branch is worth
 * visiting. Direction choosers pass each split to the tree's downruleTo, and SplitStrategy turns a
 * point set into median splits. Closures with no captured state are shared singletons, and the
 * others are new on each call.
 */
using PointsLib;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using Microsoft.FSharp.Core;
using PointsLib.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using System.Numerics;
using MathsLib.DataStructures.BinaryTrees;
using Microsoft.FSharp.Control;
using MathsLib.DataStructures;

namespace Builders
{
    internal static partial class SearchClosures
    {
        /// <summary>
        /// Returns a new two-argument closure that maps the best-so-far option and a node's (point,
        /// info) value to the new best option, so a tree fold can thread it from node to node. The
        /// fold should start from None (null), meaning no point has been seen yet.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>>,Microsoft.FSharp.Core.FSharpFunc<Tuple<TPoint,TNodeInfo>,Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>>>> CreateNearestAccumulator<TPoint, TNodeInfo>(PointsLib.I3DCoordinate point) where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.NearestAccumulator<TPoint,TNodeInfo>(point);
        }
        
        /// <summary>
        /// Hands back the shared Instance instead of allocating, because the prune test captures no
        /// query data. Each closed set of type arguments has its own static Instance, and every
        /// call with those type arguments gets the same object.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection>,Microsoft.FSharp.Core.FSharpFunc<MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>,Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<Tuple<TFound,double>>,bool>>> GetNearestBranchPruner<TSplitPoint, TPoint, TNodeInfo, TFound>() where TPoint : PointsLib.I3DCoordinate
        {
            return SearchClosures.NearestPruneTest<TSplitPoint,TPoint,TNodeInfo,TFound>.Instance;
        }
        
        /// <summary>
        /// Wraps the tree and query point so that each (split point, direction) pair becomes a
        /// DirectionChoice through the tree's downruleTo.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> CreateRootDirectionChooser<TPoint>(PointsLib.DataStructures.KDSpatialTree<TPoint> @this, PointsLib.I3DCoordinate point) where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.DownRuleChooser<TPoint>(@this, point);
        }
        
        /// <summary>
        /// The fold state is an F# list of matches, so the caller seeds it with the empty list.
        /// sqRadius is compared directly against squared distances, so it must already be squared
        /// (radius 3 is passed as 9).
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<TPoint>,Microsoft.FSharp.Core.FSharpFunc<Tuple<TPoint,TNodeInfo>,Microsoft.FSharp.Collections.FSharpList<TPoint>>> CreateRadiusCollector<TPoint, TNodeInfo>(PointsLib.I3DCoordinate point, double sqRadius) where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.RadiusCollector<TPoint,TNodeInfo>(point, sqRadius);
        }
        
        /// <summary>
        /// TState is only passed through and never read, so this branch test fits any fold state.
        /// Like the collector above, it takes a squared radius.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection>,Microsoft.FSharp.Core.FSharpFunc<MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>,Microsoft.FSharp.Core.FSharpFunc<TState,bool>>> CreateRadiusBranchTest<TSplitPoint, TPoint, TNodeInfo, TState>(PointsLib.I3DCoordinate point, double sqRadius) where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.RadiusBranchTest<TSplitPoint,TPoint,TNodeInfo,TState>(point, sqRadius);
        }
        
        /// <summary>
        /// Gives the same behaviour as CreateRootDirectionChooser, built on SubtreeRuleChooser:
        /// both forward to downruleTo with the captured point.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> CreateSubtreeDirectionChooser<TPoint>(PointsLib.DataStructures.KDSpatialTree<TPoint> @this, PointsLib.I3DCoordinate point) where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.SubtreeRuleChooser<TPoint>(@this, point);
        }

        /// <summary>
        /// Pairs with CreateRadiusNearestPruner. The closure returns a best point only when it lies
        /// strictly inside the squared radius, so a fold seeded with None can still end with None.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>>,Microsoft.FSharp.Core.FSharpFunc<Tuple<TPoint,TNodeInfo>,Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>>>> CreateRadiusNearestAccumulator<TPoint, TNodeInfo>(PointsLib.I3DCoordinate point, double sqRadius) where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.RadiusNearestAccumulator<TPoint,TNodeInfo>(point, sqRadius);
        }
        
        /// <summary>
        /// A new prune test is built on each call because it captures sqRadius, unlike
        /// GetNearestBranchPruner's singleton.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection>,Microsoft.FSharp.Core.FSharpFunc<MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>,Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<Tuple<TFound,double>>,bool>>> CreateRadiusNearestPruner<TSplitPoint, TPoint, TNodeInfo, TFound>(double sqRadius) where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.RadiusNearestPruneTest<TSplitPoint,TPoint,TNodeInfo,TFound>(sqRadius);
        }
        
        /// <summary>
        /// Another wrapper whose Invoke forwards each split to the tree's downruleTo with the
        /// captured query point.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> CreateTreeRuleChooser<TPoint>(PointsLib.DataStructures.KDSpatialTree<TPoint> @this, PointsLib.I3DCoordinate point) where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.TreeRuleChooser<TPoint>(@this, point);
        }
        
        /// <summary>
        /// The returned closure ignores its TState argument and only feeds node points into the
        /// container, so the container itself carries the result.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<TState,Microsoft.FSharp.Core.FSharpFunc<Tuple<TNeighbour,TNodeInfo>,Microsoft.FSharp.Core.Unit>> CreateNeighbourCollector<TNeighbour, TState, TNodeInfo>(PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours) where TNeighbour : PointsLib.I3DCoordinate
        {
            return new SearchClosures.NeighbourCollector<TNeighbour,TState,TNodeInfo>(containerForNeighbours);
        }
        
        /// <summary>
        /// The prune test decides from the given container's EntryCutoff, so it should be given the
        /// container that the matching collector fills.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection>,Microsoft.FSharp.Core.FSharpFunc<MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>,Microsoft.FSharp.Core.FSharpFunc<TState,bool>>> CreateNeighbourPruner<TNeighbour, TSplitPoint, TPoint, TNodeInfo, TState>(PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours) where TNeighbour : PointsLib.I3DCoordinate where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.NeighbourPruneTest<TNeighbour,TSplitPoint,TPoint,TNodeInfo,TState>(containerForNeighbours);
        }
        
        /// <summary>
        /// Same forwarding chooser as the others in this file, built on TreeDirectionChooser.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> CreateTreeDirectionChooser<TPoint>(PointsLib.DataStructures.KDSpatialTree<TPoint> @this, PointsLib.I3DCoordinate point) where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.TreeDirectionChooser<TPoint>(@this, point);
        }
        
        /// <summary>
        /// Filters by squared distance before handing a point to the container, so only points
        /// strictly inside sqRadius ever reach AddConditional.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<TState,Microsoft.FSharp.Core.FSharpFunc<Tuple<TNeighbour,TNodeInfo>,Microsoft.FSharp.Core.Unit>> CreateRadiusNeighbourCollector<TNeighbour, TState, TNodeInfo>(PointsLib.I3DCoordinate point, double sqRadius, PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours) where TNeighbour : PointsLib.I3DCoordinate
        {
            return new SearchClosures.RadiusNeighbourCollector<TNeighbour,TState,TNodeInfo>(point, sqRadius, containerForNeighbours);
        }
        
        /// <summary>
        /// Unlike its sibling factories, this one takes an unsquared radius. The prune test
        /// compares a raw coordinate against it before checking the container's cutoff.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection>,Microsoft.FSharp.Core.FSharpFunc<MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>,Microsoft.FSharp.Core.FSharpFunc<TState,bool>>> CreateRadiusNeighbourPruner<TNeighbour, TSplitPoint, TPoint, TNodeInfo, TState>(double radius, PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours) where TNeighbour : PointsLib.I3DCoordinate where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.RadiusNeighbourPruneTest<TNeighbour,TSplitPoint,TPoint,TNodeInfo,TState>(radius, containerForNeighbours);
        }
        
        /// <summary>
        /// Forwarding chooser built on ForestDirectionChooser, with the same downruleTo delegation
        /// as the other choosers.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> CreateForestDirectionChooser<TPoint>(PointsLib.DataStructures.KDSpatialTree<TPoint> @this, PointsLib.I3DCoordinate point) where TPoint : PointsLib.I3DCoordinate
        {
            return new SearchClosures.ForestDirectionChooser<TPoint>(@this, point);
        }
        
        /// <summary>
        /// Returns the shared stateless split function. It maps (points, direction, depth) to a
        /// HowToSplit that tells the tree builder how to divide the points.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>,MathsLib.DataStructures.BinaryTrees.HowToSplit<Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>,Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>>> CreateSplitStrategy<TPoint>() where TPoint : PointsLib.I3DCoordinate
        {
            return SearchClosures.SplitStrategy<TPoint>.Instance;
        }
        
        /// <summary>
        /// Nearest-point step: keeps whichever of the current best and the new node point is
        /// strictly closer to the captured query point, storing the squared distance alongside the
        /// point.
        /// </summary>
        [System.Serializable]
        internal sealed class NearestAccumulator<TPoint,TNodeInfo> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>>,Tuple<TPoint,TNodeInfo>,Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>>> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Query point that every candidate is measured against, for the whole lifetime of the
            /// closure.
            /// </summary>
            public PointsLib.I3DCoordinate point;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NearestAccumulator(PointsLib.I3DCoordinate point)
            {
                this.point = point;
            }
            
            /// <summary>
            /// Being an OptimizedClosures two-argument function, F# code can call this Invoke
            /// directly with both arguments instead of building a partial application.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>> Invoke(Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>> current, Tuple<TPoint,TNodeInfo> nodeValue)
            {
                TPoint candidate = nodeValue.Item1;
                // Squared distance is kept instead of the distance, so no square root is needed
                // and comparisons still order points correctly.
                double sqDistance = PointsLib.CoordinateExtensionsFSharp.SqDistanceToPoint(point, candidate);
                // In compiled F#, None of an option is represented as null, so this check is the
                // None test and the block runs only when a best already exists.
                if (!object.Equals(current, null))
                {
                    double bestSqDistance = current.Value.Item2;
                    // Uses >=, so on a tie the earlier best is kept: with a best of 4.0, a
                    // candidate at squared distance 4.0 leaves current unchanged.
                    if (PointsLib.CoordinateExtensionsFSharp.SqDistanceToPoint(point, candidate) >= bestSqDistance)
                        return current;
                }
                
                // Reached when there is no best yet, or the candidate is strictly closer; e.g.
                // best 4.0 and candidate 2.25 gives Some(candidate, 2.25).
                return Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>>.Some(new Tuple<TPoint,double>(candidate, sqDistance));
            }
        }
        
        /// <summary>
        /// Stateless prune test for the nearest search. It reads the best squared distance from the
        /// fold state and never looks at the query point.
        /// </summary>
        [System.Serializable]
        internal sealed class NearestPruneTest<TSplitPoint,TPoint,TNodeInfo,TFound> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>,Microsoft.FSharp.Core.FSharpOption<Tuple<TFound,double>>,bool> where TPoint : PointsLib.I3DCoordinate
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NearestPruneTest()
            {
            }
            
            /// <summary>
            /// Only the direction half of the split tuple is used; the TSplitPoint value is
            /// ignored.
            /// </summary>
            public override bool Invoke(Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection> split, MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>> branch, Microsoft.FSharp.Core.FSharpOption<Tuple<TFound,double>> current)
            {
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                // A branch that is not a Node holds no points, so it is never worth visiting.
                if (!(branch is MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node))
                    return false;
                
                MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node node = (MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node) branch;
                // With no best found yet (None is null), any non-empty branch must be searched,
                // since nothing can rule it out.
                if (object.Equals(current, null))
                    return true;
                
                double bestSqDistance = current.Value.Item2;
                // The Node's Item2 is its stored (point, info) pair, and Item1 of that is the
                // point whose coordinate is tested.
                TPoint nodePoint = node.Item2.Item1;
                double coordinate = direction.Coord<TPoint>(nodePoint);
                // Strict comparison of the squared coordinate: with best 4.0, a coordinate of 1.5
                // gives 2.25 < 4 (visit), while a coordinate of 2 or -2 gives 4 < 4 (skip).
                return coordinate * coordinate < bestSqDistance;
            }
            
            /// <summary>
            /// Single shared instance per type-argument set, returned by GetNearestBranchPruner;
            /// safe to reuse because the class has no fields.
            /// </summary>
            internal static readonly SearchClosures.NearestPruneTest<TSplitPoint,TPoint,TNodeInfo,TFound> Instance = new SearchClosures.NearestPruneTest<TSplitPoint,TPoint,TNodeInfo,TFound>();
        }
        
        [System.Serializable]
        internal sealed partial class DownRuleChooser<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Tree whose downruleTo makes each left/right decision; together with point it is the
            /// whole captured state of this chooser.
            /// </summary>
            public PointsLib.DataStructures.KDSpatialTree<TPoint> @this;
            
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public PointsLib.I3DCoordinate point;
            
            /// <summary>
            /// Unpacks the split into its point and direction and lets the tree compare the query
            /// point against that split.
            /// </summary>
            public override MathsLib.DataStructures.BinaryTrees.DirectionChoice Invoke(Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection> split)
            {
                PointsLib.I3DCoordinate splitPoint = split.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                return this.@this.downruleTo(point, splitPoint, direction);
            }
        }
        
        /// <summary>
        /// Adapts a chooser that takes (I3DCoordinate, direction) so it can be called with (TPoint,
        /// direction). Tuple is a class and C# generic classes are not covariant, so a
        /// Tuple&lt;TPoint, ...&gt; cannot be passed where a Tuple&lt;I3DCoordinate, ...&gt; is
        /// expected and must be rebuilt.
        /// </summary>
        [System.Serializable]
        internal sealed class TupleRuleAdapter<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Wrapped chooser that receives the rebuilt tuple; it is set once in the constructor.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> inner;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TupleRuleAdapter(Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> inner)
            {
                this.inner = inner;
            }
            
            public override MathsLib.DataStructures.BinaryTrees.DirectionChoice Invoke(Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection> split)
            {
                TPoint splitPoint = split.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                // TPoint is constrained to I3DCoordinate, so splitPoint converts implicitly
                // (boxing it if TPoint is a struct) into the new tuple.
                return inner.Invoke(new Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>(splitPoint, direction));
            }
        }
        
        /// <summary>
        /// Radius-search step that conses each node point lying strictly inside the squared radius
        /// onto the accumulated list.
        /// </summary>
        [System.Serializable]
        internal sealed class RadiusCollector<TPoint,TNodeInfo> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<TPoint>,Tuple<TPoint,TNodeInfo>,Microsoft.FSharp.Collections.FSharpList<TPoint>> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Query point that is the centre of the search sphere.
            /// </summary>
            public PointsLib.I3DCoordinate point;
            
            /// <summary>
            /// Squared radius; a point exactly on the sphere's surface is excluded because the test
            /// is strict.
            /// </summary>
            public double sqRadius;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RadiusCollector(PointsLib.I3DCoordinate point, double sqRadius)
            {
                this.point = point;
                this.sqRadius = sqRadius;
            }
            
            /// <summary>
            /// Matches are prepended, so the final list holds them in reverse visit order: visiting
            /// A then B, both inside, yields [B; A].
            /// </summary>
            public override Microsoft.FSharp.Collections.FSharpList<TPoint> Invoke(Microsoft.FSharp.Collections.FSharpList<TPoint> list, Tuple<TPoint,TNodeInfo> nodeValue)
            {
                TPoint candidate = nodeValue.Item1;
                // With sqRadius 9, a point at squared distance 8.99 is added and one at exactly 9
                // is not.
                if (PointsLib.CoordinateExtensionsFSharp.SqDistanceToPoint(point, candidate) < sqRadius)
                    return Microsoft.FSharp.Collections.FSharpList<TPoint>.Cons(candidate, list);
                
                return list;
            }
        }
        
        /// <summary>
        /// Radius branch test: visits a branch only if its root node's point lies strictly inside
        /// the squared radius; the fold state is ignored.
        /// </summary>
        [System.Serializable]
        internal sealed class RadiusBranchTest<TSplitPoint,TPoint,TNodeInfo,TState> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>,TState,bool> where TPoint : PointsLib.I3DCoordinate
        {
            public PointsLib.I3DCoordinate point;
            
            public double sqRadius;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RadiusBranchTest(PointsLib.I3DCoordinate point, double sqRadius)
            {
                this.point = point;
                this.sqRadius = sqRadius;
            }
            
            /// <summary>
            /// The split tuple and state are accepted to match the prune-test shape but are not
            /// read.
            /// </summary>
            public override bool Invoke(Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection> split, MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>> branch, TState state)
            {
                MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node node;
                // Empty branches (anything but a Node) are rejected straight away.
                if (branch is MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node)
                    node = (MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node) branch;
                else
                    return false;
                
                TPoint nodePoint = node.Item2.Item1;
                // Measures the full 3D squared distance of the branch's own root point, not a
                // distance along the split axis; e.g. sqRadius 4 and a root point at squared
                // distance 5 makes the test return false.
                return PointsLib.CoordinateExtensionsFSharp.SqDistanceToPoint(point, nodePoint) < sqRadius;
            }
        }
        
        [System.Serializable]
        internal sealed partial class SubtreeRuleChooser<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Tree supplying downruleTo; the behaviour matches DownRuleChooser, differing only in
            /// type.
            /// </summary>
            public PointsLib.DataStructures.KDSpatialTree<TPoint> @this;
            
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public PointsLib.I3DCoordinate point;
            
            public override MathsLib.DataStructures.BinaryTrees.DirectionChoice Invoke(Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection> split)
            {
                PointsLib.I3DCoordinate splitPoint = split.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                return this.@this.downruleTo(point, splitPoint, direction);
            }
        }
        
        /// <summary>
        /// Same adapter as TupleRuleAdapter: it rebuilds the tuple so a TPoint split can reach a
        /// chooser typed on I3DCoordinate.
        /// </summary>
        [System.Serializable]
        internal sealed class TupleRuleAdapterB<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Chooser that receives the rebuilt (I3DCoordinate, direction) tuple.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> inner;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TupleRuleAdapterB(Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> inner)
            {
                this.inner = inner;
            }
            
            public override MathsLib.DataStructures.BinaryTrees.DirectionChoice Invoke(Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection> split)
            {
                TPoint splitPoint = split.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                // The implicit conversion of splitPoint to I3DCoordinate happens when the new
                // tuple is built.
                return inner.Invoke(new Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>(splitPoint, direction));
            }
        }
        
        /// <summary>
        /// Nearest-within-radius step: like NearestAccumulator, but a candidate must also be
        /// strictly inside the squared radius to become the new best.
        /// </summary>
        [System.Serializable]
        internal sealed class RadiusNearestAccumulator<TPoint,TNodeInfo> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>>,Tuple<TPoint,TNodeInfo>,Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>>> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Query point shared by both the best-distance test and the radius test.
            /// </summary>
            public PointsLib.I3DCoordinate point;
            
            /// <summary>
            /// Squared radius that bounds every accepted candidate.
            /// </summary>
            public double sqRadius;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RadiusNearestAccumulator(PointsLib.I3DCoordinate point, double sqRadius)
            {
                this.point = point;
                this.sqRadius = sqRadius;
            }
            
            /// <summary>
            /// Performs two ordered checks: first against the current best, then against the
            /// radius. Either one failing returns current unchanged.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>> Invoke(Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>> current, Tuple<TPoint,TNodeInfo> nodeValue)
            {
                TPoint candidate = nodeValue.Item1;
                double sqDistance = PointsLib.CoordinateExtensionsFSharp.SqDistanceToPoint(point, candidate);
                // A non-null current is Some, so the block runs only when a best point exists.
                if (!object.Equals(current, null))
                {
                    double bestSqDistance = current.Value.Item2;
                    // Ties keep the existing best, exactly as in NearestAccumulator.
                    if (PointsLib.CoordinateExtensionsFSharp.SqDistanceToPoint(point, candidate) >= bestSqDistance)
                        return current;
                }
                
                // Returning current here may return None: with sqRadius 9 and no best yet, a
                // candidate at squared distance 10 leaves the state as None.
                if (PointsLib.CoordinateExtensionsFSharp.SqDistanceToPoint(point, candidate) >= sqRadius)
                    return current;
                
                // The candidate is closer than any best and inside the radius; e.g. sqRadius 9,
                // best 5, candidate 2 gives Some(candidate, 2).
                return Microsoft.FSharp.Core.FSharpOption<Tuple<TPoint,double>>.Some(new Tuple<TPoint,double>(candidate, sqDistance));
            }
        }
        /// <summary>
        /// Prune test for the nearest-within-radius search. The squared radius is the bound until a
        /// best exists, and after that the best squared distance is the bound.
        /// </summary>
        [System.Serializable]
        internal sealed class RadiusNearestPruneTest<TSplitPoint,TPoint,TNodeInfo,TFound> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>,Microsoft.FSharp.Core.FSharpOption<Tuple<TFound,double>>,bool> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Squared radius used as the bound only while the fold state is still None.
            /// </summary>
            public double sqRadius;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RadiusNearestPruneTest(double sqRadius)
            {
                this.sqRadius = sqRadius;
            }
            
            /// <summary>
            /// The split's point half and the query point play no part; only the direction and the
            /// node's stored point are used.
            /// </summary>
            public override bool Invoke(Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection> split, MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>> branch, Microsoft.FSharp.Core.FSharpOption<Tuple<TFound,double>> current)
            {
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                // A non-Node branch is empty and is never visited.
                if (!(branch is MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node))
                    return false;
                
                MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node node = (MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node) branch;
                TPoint nodePoint = node.Item2.Item1;
                // Coordinate of the node's point along the split direction; it is computed before
                // the None check because both outcomes need it.
                double coordinate = direction.Coord<TPoint>(nodePoint);
                // No best yet: with sqRadius 9, a coordinate of 2.5 gives 6.25 < 9, so the branch
                // is visited.
                if (object.Equals(current, null))
                    return coordinate * coordinate < sqRadius;
                
                double bestSqDistance = current.Value.Item2;
                // With a best of 1.0, the same coordinate 2.5 gives 6.25 < 1, which is false, so
                // the branch is skipped.
                return coordinate * coordinate < bestSqDistance;
            }
        }
        
        [System.Serializable]
        internal sealed partial class TreeRuleChooser<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Tree whose downruleTo decides the direction; this class duplicates DownRuleChooser's
            /// behaviour.
            /// </summary>
            public PointsLib.DataStructures.KDSpatialTree<TPoint> @this;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public PointsLib.I3DCoordinate point;
            
            public override MathsLib.DataStructures.BinaryTrees.DirectionChoice Invoke(Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection> split)
            {
                PointsLib.I3DCoordinate splitPoint = split.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                return this.@this.downruleTo(point, splitPoint, direction);
            }
        }
        
        /// <summary>
        /// Third copy of the tuple-rebuilding adapter, needed for the same invariance reason as
        /// TupleRuleAdapter.
        /// </summary>
        [System.Serializable]
        internal sealed class TupleRuleAdapterC<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Chooser called with the (I3DCoordinate, direction) tuple built from each TPoint
            /// split.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> inner;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TupleRuleAdapterC(Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> inner)
            {
                this.inner = inner;
            }
            
            public override MathsLib.DataStructures.BinaryTrees.DirectionChoice Invoke(Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection> split)
            {
                TPoint splitPoint = split.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                return inner.Invoke(new Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>(splitPoint, direction));
            }
        }
        
        /// <summary>
        /// Function from a point to its squared distance from the captured point, in the shape an
        /// F# sort or minimum-by key expects.
        /// </summary>
        [System.Serializable]
        internal sealed class SquaredDistanceFunc<TPoint> : Microsoft.FSharp.Core.FSharpFunc<TPoint,double> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Reference point that every candidate is measured from.
            /// </summary>
            public PointsLib.I3DCoordinate point;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SquaredDistanceFunc(PointsLib.I3DCoordinate point)
            {
                this.point = point;
            }
            
            public override double Invoke(TPoint candidate)
            {
                // Assigning to the interface type converts the generic candidate, boxing it when
                // TPoint is a value type, so SqDistanceToPoint can take it.
                PointsLib.I3DCoordinate other = candidate;
                return PointsLib.CoordinateExtensionsFSharp.SqDistanceToPoint(point, other);
            }
        }
        
        /// <summary>
        /// k-neighbours step: offers each visited point to the captured container and returns unit,
        /// so the result lives only in the container.
        /// </summary>
        [System.Serializable]
        internal sealed class NeighbourCollector<TNeighbour,TState,TNodeInfo> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<TState,Tuple<TNeighbour,TNodeInfo>,Microsoft.FSharp.Core.Unit> where TNeighbour : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Container that receives each point through AddConditional and supplies EntryCutoff
            /// to the matching prune test.
            /// </summary>
            public PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NeighbourCollector(PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours)
            {
                this.containerForNeighbours = containerForNeighbours;
            }
            
            /// <summary>
            /// The state argument is ignored, so a fold using this closure needs no meaningful
            /// state.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(TState state, Tuple<TNeighbour,TNodeInfo> nodeValue)
            {
                // No distance check happens here; whether the point is kept is up to
                // AddConditional.
                containerForNeighbours.AddConditional(nodeValue.Item1);
                // F# represents unit as null in compiled code, so returning null returns ().
                return null;
            }
        }
        
        /// <summary>
        /// k-neighbours prune test: visits a branch while the squared split-axis coordinate of its
        /// root point is below the container's EntryCutoff.
        /// </summary>
        [System.Serializable]
        internal sealed class NeighbourPruneTest<TNeighbour,TSplitPoint,TPoint,TNodeInfo,TState> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>,TState,bool> where TNeighbour : PointsLib.I3DCoordinate where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Container whose EntryCutoff is read each time a branch is tested, so the answer can
            /// change as the search goes on.
            /// </summary>
            public PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal NeighbourPruneTest(PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours)
            {
                this.containerForNeighbours = containerForNeighbours;
            }
            
            /// <summary>
            /// The split point and state are unused; only the direction and the branch's root point
            /// matter.
            /// </summary>
            public override bool Invoke(Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection> split, MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>> branch, TState state)
            {
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node node;
                // An empty branch (not a Node) is never visited.
                if (branch is MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node)
                    node = (MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node) branch;
                else
                    return false;
                
                TPoint nodePoint = node.Item2.Item1;
                double coordinate = direction.Coord<TPoint>(nodePoint);
                // Strict comparison: with a cutoff of 4, a coordinate of 1.9 gives 3.61 (visit),
                // while a coordinate of 2 or -2 gives 4 (skip).
                return containerForNeighbours.EntryCutoff() > coordinate * coordinate;
            }
        }
        
        [System.Serializable]
        internal sealed partial class TreeDirectionChooser<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Tree providing downruleTo; the behaviour is identical to the other direction
            /// choosers in this file.
            /// </summary>
            public PointsLib.DataStructures.KDSpatialTree<TPoint> @this;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public PointsLib.I3DCoordinate point;
            
            public override MathsLib.DataStructures.BinaryTrees.DirectionChoice Invoke(Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection> split)
            {
                PointsLib.I3DCoordinate splitPoint = split.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                return this.@this.downruleTo(point, splitPoint, direction);
            }
        }
        
        /// <summary>
        /// Fourth copy of the adapter from a TPoint split tuple to an I3DCoordinate split tuple.
        /// </summary>
        [System.Serializable]
        internal sealed class TupleRuleAdapterD<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Wrapped chooser that is fed the rebuilt tuple.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> inner;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TupleRuleAdapterD(Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> inner)
            {
                this.inner = inner;
            }
            
            public override MathsLib.DataStructures.BinaryTrees.DirectionChoice Invoke(Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection> split)
            {
                TPoint splitPoint = split.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                return inner.Invoke(new Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>(splitPoint, direction));
            }
        }
        
        /// <summary>
        /// Same squared-distance key function as SquaredDistanceFunc, as a separate class.
        /// </summary>
        [System.Serializable]
        internal sealed class SquaredDistanceFunc2<TPoint> : Microsoft.FSharp.Core.FSharpFunc<TPoint,double> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Point from which each candidate's squared distance is taken.
            /// </summary>
            public PointsLib.I3DCoordinate point;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SquaredDistanceFunc2(PointsLib.I3DCoordinate point)
            {
                this.point = point;
            }
            
            public override double Invoke(TPoint candidate)
            {
                // Converts the candidate to the interface type so it can be passed to
                // SqDistanceToPoint.
                PointsLib.I3DCoordinate other = candidate;
                return PointsLib.CoordinateExtensionsFSharp.SqDistanceToPoint(point, other);
            }
        }
        
        /// <summary>
        /// Radius-limited k-neighbours step: only points strictly inside the squared radius are
        /// offered to the container.
        /// </summary>
        [System.Serializable]
        internal sealed class RadiusNeighbourCollector<TNeighbour,TState,TNodeInfo> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<TState,Tuple<TNeighbour,TNodeInfo>,Microsoft.FSharp.Core.Unit> where TNeighbour : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Centre of the search sphere.
            /// </summary>
            public PointsLib.I3DCoordinate point;
            
            /// <summary>
            /// Squared radius, compared against SqDistanceToPoint without taking a root.
            /// </summary>
            public double sqRadius;
            /// <summary>
            /// Container that receives each point that passes the radius test.
            /// </summary>
            public PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RadiusNeighbourCollector(PointsLib.I3DCoordinate point, double sqRadius, PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours)
            {
                this.point = point;
                this.sqRadius = sqRadius;
                this.containerForNeighbours = containerForNeighbours;
            }
            
            /// <summary>
            /// Both branches return unit; the only effect is the possible AddConditional call.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(TState state, Tuple<TNeighbour,TNodeInfo> nodeValue)
            {
                TNeighbour candidate = nodeValue.Item1;
                PointsLib.I3DCoordinate other = candidate;
                // With sqRadius 16, a neighbour at squared distance 15 is offered to the
                // container, and one at exactly 16 is dropped without calling it.
                if (PointsLib.CoordinateExtensionsFSharp.SqDistanceToPoint(point, other) < sqRadius)
                {
                    containerForNeighbours.AddConditional(candidate);
                    return null;
                }
                
                return null;
            }
        }
        
        /// <summary>
        /// Radius-limited k-neighbours prune test. It first compares the raw split-axis coordinate
        /// with an unsquared radius, then applies the container's EntryCutoff test on the squared
        /// coordinate.
        /// </summary>
        [System.Serializable]
        internal sealed class RadiusNeighbourPruneTest<TNeighbour,TSplitPoint,TPoint,TNodeInfo,TState> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>,TState,bool> where TNeighbour : PointsLib.I3DCoordinate where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Radius in plain units, not squared; it is set from CreateRadiusNeighbourPruner's
            /// radius argument.
            /// </summary>
            public double radius;
            
            /// <summary>
            /// Container whose EntryCutoff provides the second test.
            /// </summary>
            public PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RadiusNeighbourPruneTest(double radius, PointsLib.DataStructures.SmallestNImperative<TNeighbour> containerForNeighbours)
            {
                this.radius = radius;
                this.containerForNeighbours = containerForNeighbours;
            }
            
            public override bool Invoke(Tuple<TSplitPoint,PointsLib.DataStructures.CoordinateDirection> split, MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>> branch, TState state)
            {
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node node;
                // Non-Node branches are empty and are skipped.
                if (branch is MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node)
                    node = (MathsLib.DataStructures.BinaryTree<Tuple<TPoint,TNodeInfo>>.Node) branch;
                else
                    return false;
                
                TPoint nodePoint = node.Item2.Item1;
                double coordinate = direction.Coord<TPoint>(nodePoint);
                // Compares the signed coordinate with radius: with radius 3, a coordinate of 3.5
                // returns false, but -5 passes this step and is then judged by the cutoff using
                // 25.
                if (coordinate >= radius)
                    return false;
                
                // Strict test against the container's current cutoff; e.g. a cutoff of 9 and a
                // coordinate of 2 gives 9 > 4, so the branch is visited.
                return containerForNeighbours.EntryCutoff() > coordinate * coordinate;
            }
        }
        [System.Serializable]
        internal sealed partial class ForestDirectionChooser<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Tree whose downruleTo decides each step; this class behaves the same as
            /// DownRuleChooser.
            /// </summary>
            public PointsLib.DataStructures.KDSpatialTree<TPoint> @this;
            
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public PointsLib.I3DCoordinate point;
            
            public override MathsLib.DataStructures.BinaryTrees.DirectionChoice Invoke(Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection> split)
            {
                PointsLib.I3DCoordinate splitPoint = split.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                return this.@this.downruleTo(point, splitPoint, direction);
            }
        }
        
        /// <summary>
        /// Fifth copy of the split-tuple adapter, converting TPoint to I3DCoordinate.
        /// </summary>
        [System.Serializable]
        internal sealed class TupleRuleAdapterE<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Chooser invoked with the rebuilt tuple.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> inner;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TupleRuleAdapterE(Microsoft.FSharp.Core.FSharpFunc<Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>,MathsLib.DataStructures.BinaryTrees.DirectionChoice> inner)
            {
                this.inner = inner;
            }
            
            public override MathsLib.DataStructures.BinaryTrees.DirectionChoice Invoke(Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection> split)
            {
                TPoint splitPoint = split.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = split.Item2;
                return inner.Invoke(new Tuple<PointsLib.I3DCoordinate,PointsLib.DataStructures.CoordinateDirection>(splitPoint, direction));
            }
        }
        /// <summary>
        /// Sort key for SplitStrategy that projects a point onto the captured axis.
        /// </summary>
        [System.Serializable]
        internal sealed class CoordinateProjection<TPoint> : Microsoft.FSharp.Core.FSharpFunc<TPoint,double> where TPoint : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Axis whose coordinate Coord extracts.
            /// </summary>
            public PointsLib.DataStructures.CoordinateDirection coordDir;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CoordinateProjection(PointsLib.DataStructures.CoordinateDirection coordDir)
            {
                this.coordDir = coordDir;
            }
            
            public override double Invoke(TPoint point)
            {
                // Coord is generic over the point type, so no conversion to I3DCoordinate is
                // needed here.
                return coordDir.Coord<TPoint>(point);
            }
        }
        
        /// <summary>
        /// Tree-building step: sorts the points along the current axis, picks a median split point,
        /// and hands the lower and upper parts on with the next axis and depth + 1.
        /// </summary>
        [System.Serializable]
        internal sealed class SplitStrategy<TPoint> : Microsoft.FSharp.Core.FSharpFunc<Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>,MathsLib.DataStructures.BinaryTrees.HowToSplit<Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>,Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>>> where TPoint : PointsLib.I3DCoordinate
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SplitStrategy()
            {
            }
            
            /// <summary>
            /// The input triple is (points, axis for this level, depth). The result is End for no
            /// points, or a split carrying two child triples and the (median, axis) split value.
            /// </summary>
            public override MathsLib.DataStructures.BinaryTrees.HowToSplit<Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>,Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>> Invoke(Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int> splitState)
            {
                System.Collections.Generic.IEnumerable<TPoint> points = splitState.Item1;
                PointsLib.DataStructures.CoordinateDirection direction = splitState.Item2;
                int depth = splitState.Item3;
                // An empty set ends this branch of the tree, so the later code always has at least
                // one point.
                if (Microsoft.FSharp.Collections.SeqModule.IsEmpty<TPoint>(points))
                    return MathsLib.DataStructures.BinaryTrees.HowToSplit<Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>,Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>>.End;
                
                // SortBy is stable, so points with equal coordinates keep their input order.
                System.Collections.Generic.IEnumerable<TPoint> sorted = Microsoft.FSharp.Collections.SeqModule.SortBy<TPoint,double>(new SearchClosures.CoordinateProjection<TPoint>(direction), points);
                System.Collections.Generic.IEnumerable<TPoint> lower;
                System.Collections.Generic.IEnumerable<TPoint> upper;
                // Materialising the sorted points into a list lets its length and shape be
                // inspected without sorting again.
                Microsoft.FSharp.Collections.FSharpList<TPoint> sortedList = Microsoft.FSharp.Collections.SeqModule.ToList<TPoint>(sorted);
                if (sortedList.TailOrNull == null)
                {
                    lower = Microsoft.FSharp.Collections.SeqModule.Empty<TPoint>();
                    upper = Microsoft.FSharp.Collections.SeqModule.Empty<TPoint>();
                }
                else if (sortedList.TailOrNull.TailOrNull == null)
                {
                    // Single point: lower is empty and upper holds only that point, which then
                    // becomes the median with an empty rest.
                    TPoint only = sortedList.HeadOrDefault;
                    lower = Microsoft.FSharp.Collections.SeqModule.Empty<TPoint>();
                    upper = Microsoft.FSharp.Collections.FSharpList<TPoint>.Cons(only, Microsoft.FSharp.Collections.FSharpList<TPoint>.Empty);
                }
                else
                {
                    // Chunk size (n + 1) / 2 gives two chunks with the larger one first; e.g. 5
                    // points give chunks of 3 and 2, and 4 points give 2 and 2.
                    Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpList<TPoint>> halves = Microsoft.FSharp.Collections.ListModule.ChunkBySize<TPoint>((sortedList.Length + 1) / 2, sortedList);
                    lower = Microsoft.FSharp.Collections.ListModule.Head<Microsoft.FSharp.Collections.FSharpList<TPoint>>(halves);
                    // For two or more points there are exactly two chunks, so ExactlyOne on the
                    // tail yields the upper chunk.
                    upper = Microsoft.FSharp.Collections.ListModule.ExactlyOne<Microsoft.FSharp.Collections.FSharpList<TPoint>>(Microsoft.FSharp.Collections.ListModule.Tail<Microsoft.FSharp.Collections.FSharpList<TPoint>>(halves));
                }
                
                // The median is the first point of the upper part; e.g. sorted [a; b; c; d; e]
                // gives lower [a; b; c], median d and rest [e].
                TPoint median = Microsoft.FSharp.Collections.SeqModule.Head<TPoint>(upper);
                System.Collections.Generic.IEnumerable<TPoint> rest = Microsoft.FSharp.Collections.SeqModule.Tail<TPoint>(upper);
                // Both children move to the next axis, while the split value keeps the current
                // one.
                PointsLib.DataStructures.CoordinateDirection next = PointsLib.DataStructures.CoordinateDirection.Next(direction);
                // While depth is below 4, the split is marked Parallel; from depth 4 on, the same
                // split is marked Serial.
                if (depth < 4)
                    return MathsLib.DataStructures.BinaryTrees.HowToSplit<Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>,Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>>.NewParallel(new Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>(lower, next, depth + 1), new Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>(median, direction), new Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>(rest, next, depth + 1));
                
                // Same children and split value as the Parallel case, differing only in the
                // HowToSplit case.
                return MathsLib.DataStructures.BinaryTrees.HowToSplit<Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>,Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>>.NewSerial(new Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>(lower, next, depth + 1), new Tuple<TPoint,PointsLib.DataStructures.CoordinateDirection>(median, direction), new Tuple<System.Collections.Generic.IEnumerable<TPoint>,PointsLib.DataStructures.CoordinateDirection,int>(rest, next, depth + 1));
            }
            
            /// <summary>
            /// Shared per-type-argument instance returned by CreateSplitStrategy; the class holds
            /// no state, so one object serves every caller.
            /// </summary>
            internal static readonly SearchClosures.SplitStrategy<TPoint> Instance = new SearchClosures.SplitStrategy<TPoint>();
        }
    }
}
