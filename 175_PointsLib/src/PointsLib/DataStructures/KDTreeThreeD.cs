/*
 * Builds and searches a three-dimensional k-d tree, where each node holds a point together with
 * the axis it splits on. Create grows the tree by unfolding from the whole point set, starting on
 * the X axis at depth 0. Each of the five query methods passes firstAttemptThenPrune a descent
 * rule, an accumulator, a branch pruner and a starting value, all built by SearchClosures. The
 * search runs over the shared tree field, and its result is converted at the end.
 * CoordinateDirection names the split axes, reads the matching coordinate from a point and gives
 * the next axis in the cycle X, Y, Z.
 */
using System;
using System.Collections.Generic;
using PointsLib.Constraints;
using MathsLib.DataStructures;
using MathsLib.Extensions;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using MathsLib;
using Builders;
using static MathsLib.DataStructures.BinaryTrees;

namespace PointsLib.DataStructures
{
    /// <summary>
    /// Axis tag for tree nodes, with three shared instances: tag 0 for X, 1 for Y and 2 for Z.
    /// Equality, hashing and ordering look only at Tag, so two separately constructed instances
    /// with the same tag behave as the same axis.
    /// </summary>
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal sealed class CoordinateDirection : IEquatable<CoordinateDirection>, System.Collections.IStructuralEquatable,
        IComparable<CoordinateDirection>, IComparable, System.Collections.IStructuralComparable {
        internal bool IsX => Tag == 0;
        internal bool IsY => Tag==1;
        internal bool IsZ => Tag==2;
        internal int Tag { get; }
        internal static CoordinateDirection Z => _unique_Z;
        internal static CoordinateDirection Y => _unique_Y;
        internal static CoordinateDirection X => _unique_X;
        internal static readonly CoordinateDirection _unique_X =
            new CoordinateDirection(0);
        internal static readonly CoordinateDirection _unique_Y =
            new CoordinateDirection(1);
        internal static readonly CoordinateDirection _unique_Z =
            new CoordinateDirection(2);
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.
            NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.
            DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CoordinateDirection))]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal CoordinateDirection(int _tag) {
            this.Tag = _tag;
        }
        internal object __DebugDisplay() {
            // Debugger text comes from F# structured formatting with the "%+0.8A" format.
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<CoordinateDirection, System.String>>
                (new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<CoordinateDirection, System.String>, Microsoft.FSharp.Core.Unit, System.String, 
                    System.String, System.String>
                    ("%+0.8A")).Invoke(this);
        }
        public override string ToString() {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<CoordinateDirection, string>>(
                new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<CoordinateDirection, string>, Microsoft.FSharp.Core.Unit, string, string, 
                CoordinateDirection>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Null orders before any instance and two nulls are equal; otherwise tags are compared
        /// numerically, so X &lt; Y &lt; Z.
        /// </summary>
        public int CompareTo(CoordinateDirection obj) {
            if (this != null) {
                if (obj != null) {
                    var thisTag = this.Tag;
                    var objTag = obj.Tag;
                    if (thisTag == objTag) {
                        return 0;
                    } else {
                        return Microsoft.FSharp.Core.Operators.Compare(thisTag, objTag);
                    }
                } else {
                    return 1;
                }
            } else if (obj != null) {
                return -1;
            } else {
                return 0;
            }
        }
        /// <summary>
        /// The cast throws InvalidCastException when a non-null argument is not a
        /// CoordinateDirection; null passes through and is ordered by the rules above.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((CoordinateDirection)obj);
        }
        /// <summary>
        /// Same ordering as the typed CompareTo, except that unequal tags are ranked by the
        /// supplied comparer rather than by numeric order.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) {
            var pair = new Tuple<CoordinateDirection, CoordinateDirection>
                (this, (CoordinateDirection)obj);
            var thisDirection = pair.Item1;
            var objDirection = pair.Item2;
            if (thisDirection != null) {
                if (objDirection != null) {
                    var thisTag = thisDirection.Tag;
                    var objTag = objDirection.Tag;
                    if (thisTag == objTag) {
                        return 0;
                    } else {
                        return comp.Compare(thisTag, objTag);
                    }
                } else {
                    return 1;
                }
            } else if (objDirection != null) {
                return -1;
            } else {
                return 0;
            }
        }
        /// <summary>
        /// The hash is the tag itself (X 0, Y 1, Z 2) and the comparer argument is not used, which
        /// keeps it consistent with equality on Tag.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            var thisDirection = this;
            if (thisDirection != null) {
                return thisDirection.Tag;
            } else {
                return 0;
            }
        }
        public override int GetHashCode() {
            return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Any argument that is not a CoordinateDirection, including a boxed tag, compares unequal.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            var pair = new Tuple<CoordinateDirection, object>
                (this, obj);
            var thisDirection = pair.Item1;
            var objValue = pair.Item2;
            if (thisDirection != null) {
                var objDirection = objValue as CoordinateDirection;
                if (objDirection != null) {
                    var thisTag = thisDirection.Tag;
                    var objTag = objDirection.Tag;
                    return thisTag == objTag;
                } else {
                    return false;
                }
            } else {
                return objValue == null;
            }
        }
        /// <summary>
        /// Reads the coordinate along this axis; a tag outside 0 to 2 falls back to the X
        /// coordinate.
        /// </summary>
        internal Double Coord<a>(a point)where a:I3DCoordinate {
            switch (this.Tag) {
                case 0:
                    return point.X;
                case 1:
                    return point.Y;
                case 2:
                    return point.Z;
                default:
                    return point.X;
            }
        }

        /// <summary>
        /// Gives the axis after this one in the cycle X → Y → Z → X; any tag other than 0 or 1 maps
        /// to X.
        /// </summary>
        internal static CoordinateDirection Next(CoordinateDirection coordDir) {
            switch (coordDir.Tag) {
                case 0:
                    return Y;
                case 1:
                    return Z;
                default: {
                    return X;
                }
            }
        }
        public bool Equals(CoordinateDirection obj) {
            if (this != null) {
                if (obj != null) {
                    return this.Tag == obj.Tag;
                } else {
                    return false;
                }
            } else { return obj == null; }
        }

        public override bool Equals(object obj) {
            var objDirection = obj as CoordinateDirection;
            if (objDirection != null) {
                return this.Equals(objDirection);
            } else {
                return false;
            }
        }
    }

    [Serializable]
    public partial class KDSpatialTree<a> : ISpatialTree<a> where a : I3DCoordinate {

        /// <summary>
        /// Root of the k-d tree; each node pairs a stored point with its split axis. Every query
        /// reads it, and it is set from the constructor argument used by Create.
        /// </summary>
        internal BinaryTree<Tuple<a, CoordinateDirection>> tree;
        public a FindClosestPoint(I3DCoordinate point) {
            // The accumulator starts from null, which is F# None, and keeps the best point and its
            // distance found so far. The pruner drops branches that cannot hold anything closer.
            var downRule = SearchClosures.CreateRootDirectionChooser<a>(this, point);

            var finder = firstAttemptThenPrune<Tuple<a, CoordinateDirection>, FSharpOption<Tuple<a, double>>>(
                     new SearchClosures.TupleRuleAdapter<a>(downRule), 
                     SearchClosures.CreateNearestAccumulator<a, CoordinateDirection>(point), 
                     SearchClosures.GetNearestBranchPruner<a, a, CoordinateDirection, a>(),(FSharpOption<Tuple<a,double>>)null,
                     this.tree);
            
            // F# represents None as null, so the null case means the search found no candidate.
            // Tag 1 is Some; both null and any other tag throw InvalidOperationException.
            switch(finder){
                case null:{
                    throw new InvalidOperationException("No point was found");
                }
                default:{
                    switch(finder.Tag){
                        case 1:{
                            return finder.Value.Item1;
                        }
                        default:{
                            throw new InvalidOperationException("No point was found");
                        }
                    }
            }
            }
             

        }

        public IEnumerable<a> FindAllNeighboursWithin(I3DCoordinate point, double radius) {
            // Distances are tested against the squared radius, so a radius of 3 is compared as 9.
            // A negative radius squares to the same positive value and acts like its absolute
            // value.
            var radiusSquared = radius * radius;
            var tree = this.tree;
            var downRule = SearchClosures.CreateSubtreeDirectionChooser<a>(this, point);
            // Matching points are gathered into an F# list that starts empty, and that list is
            // returned as the IEnumerable.
            return firstAttemptThenPrune<Tuple<a, CoordinateDirection>, FSharpList<a>>(
                    new SearchClosures.TupleRuleAdapterB<a>(downRule), 
                    SearchClosures.CreateRadiusCollector<a, CoordinateDirection>(point, radiusSquared), 
                    SearchClosures.CreateRadiusBranchTest<a, a, CoordinateDirection, FSharpList<a>>(point, radiusSquared), 
                    ListModule.Empty<a>(), 
                    tree);

        }
        public FSharpOption<a> TryFindClosestPointWithin(I3DCoordinate point, double radius) {
            
            // Same squared-radius handling as FindAllNeighboursWithin, with radius 2 giving 4.
            var radiusSquared = radius * radius;
            var downRule = SearchClosures.CreateTreeRuleChooser<a>(this, point);
            var finder = firstAttemptThenPrune<Tuple<a, CoordinateDirection>, FSharpOption<Tuple<a, double>>>(
                new SearchClosures.TupleRuleAdapterC<a>(downRule), 
                SearchClosures.CreateRadiusNearestAccumulator<a, CoordinateDirection>(point, radiusSquared), 
                SearchClosures.CreateRadiusNearestPruner<a, a, CoordinateDirection, a>(radiusSquared),
                (FSharpOption<Tuple<a, double>>)null,
                tree);
            // null (None) or a non-Some tag means no point lay within the radius, and the method
            // returns None rather than throwing.
            switch (finder) {
                case null: {
                        return null;
                    }
                default: {
                        switch (finder.Tag) {
                            case 1: {
                                    return FSharpOption<a>.Some(finder.Value.Item1);
                                }
                            default: {
                                    return null;
                                }
                        }
                    }
            }


        }
        public IEnumerable<a> FindKNearestNeighboursTo(I3DCoordinate point, int numberOfNeighbours) {
            // SmallestNImperative holds at most numberOfNeighbours candidates, ranked by squared
            // distance to the query point. Both the collector and the pruner share it, so the
            // pruner can skip branches once the set is full. The list capacity of 10 is only an
            // initial size.
            FSharpFunc<a, double> comp = new SearchClosures.SquaredDistanceFunc<a>(point);
            var pq = new PriorityQ<a>(new List<Tuple<a,double>>(10));
            var smallestN = new SmallestNImperative<a>(pq,numberOfNeighbours, comp);
            var downRule = SearchClosures.CreateTreeDirectionChooser<a>(this, point);
            firstAttemptThenPrune<Tuple<a, CoordinateDirection>, Unit>(
                new SearchClosures.TupleRuleAdapterD<a>(downRule), 
                SearchClosures.CreateNeighbourCollector<a, Unit, CoordinateDirection>(smallestN), 
                SearchClosures.CreateNeighbourPruner<a, a, a, CoordinateDirection, Unit>(smallestN),
                null,
                tree
            );
            // The answer is whatever remains in the shared priority queue after the search, taken
            // out by Drain.
            return smallestN.queue.Drain();
        }


        public IEnumerable<a> FindKNearestNeighboursToPointWithinD(I3DCoordinate point, int numberOfNeighbours, double radius) {
            // Candidates are ranked by SquaredDistanceFunc2 here, not by the SquaredDistanceFunc
            // used in FindKNearestNeighboursTo.
            FSharpFunc<a, double> comp = new SearchClosures.SquaredDistanceFunc2<a>(point);
            var pq = new PriorityQ<a>(new List<Tuple<a, double>>(10));
            var radiusSquared = radius * radius;
            var smallestN = new SmallestNImperative<a>(pq, numberOfNeighbours, comp);
            var downRule = SearchClosures.CreateForestDirectionChooser<a>(this, point);
            firstAttemptThenPrune<Tuple<a, CoordinateDirection>, Unit>(
                new SearchClosures.TupleRuleAdapterE<a>(downRule),
                SearchClosures.CreateRadiusNeighbourCollector<a, Unit, CoordinateDirection>(point, radiusSquared, smallestN),
                SearchClosures.CreateRadiusNeighbourPruner<a, a, a, CoordinateDirection, Unit>(radius, smallestN), 
                null,
                tree
            );
            return smallestN.queue.Drain();

        }

        public static KDSpatialTree<T> Create<T>(IEnumerable<T> points) where T : I3DCoordinate {
            // The unfold seed is the whole point set, the X axis and depth 0; CreateSplitStrategy
            // decides how each seed becomes a node and its child seeds.
            var tree = unfold<Tuple<IEnumerable<T>, CoordinateDirection, int>, Tuple<T, CoordinateDirection>>(SearchClosures.CreateSplitStrategy<T>(), new Tuple<IEnumerable<T>, CoordinateDirection, int>(points, CoordinateDirection.X, 0));
            return new KDSpatialTree<T>(tree);
        }
        /// <summary>
        /// When nothing lies within the radius the result is default(a): null for reference types
        /// and a zero-valued struct otherwise, so value-type callers cannot tell a miss from a
        /// point at default values.
        /// </summary>
        a ISpatialTree<a>.FindClosestPointWithin(I3DCoordinate point,double radius) {
            var res = this.TryFindClosestPointWithin(point,radius);
            switch (res) {
                case null: {
                        return default(a);
                    }
                default: {
                        switch (res.Tag) {
                            case 1: {
                                    return res.Value;
                                }
                            default: {
                                    return default(a);
                                }
                        }
                    }
            }
        }
        /// <summary>
        /// Goes Left when the node's coordinate along the axis is at least the query's, so ties go
        /// Left. For example, on X with node x = 5: query x = 5 gives 0 and Left, while query x = 6
        /// gives −1 and Right.
        /// </summary>
        internal DirectionChoice downruleTo(I3DCoordinate point, I3DCoordinate nodepoint, CoordinateDirection coordDir) {
            if (coordDir.Coord(nodepoint) - coordDir.Coord(point) >= 0.0) {
                return DirectionChoice.Left;
            } else {
                return DirectionChoice.Right;
            }


        }
    }
}  
