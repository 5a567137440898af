/*
 * Compares and tests equality of Size and MinMax values, and supplies the pieces that octree
 * queries are assembled from: descending from a node toward a position, picking nodes whose bounds
 * overlap a box, filtering leaf elements by distance, and inserting points. Each comparison is
 * lexicographic over double fields, and the F# generic comparer is consulted only when ordinary
 * operators cannot order two values. Node collection is mutual recursion: a CollectMatchingNodes
 * variant folds over a tree node's present children with a closure that calls its
 * CollectMatchingNode partner, which prunes on the predicate and either prepends a leaf or
 * recurses. The nested classes are FSharpFunc subclasses that capture query parameters so they can
 * be passed to SeqModule and ArrayModule functions; the Alt, B and C families each route to their
 * own suffixed helpers.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using PointsLib;
using PointsLib.DataStructures.FSharpOctree;

namespace Builders {
  internal static partial class OctreeHelpers {
    /// <summary>
    /// Orders two sizes by width, then height, then depth; a later field is consulted only when
    /// every earlier one ties. For example, (1, 5, 0) against (1, 3, 9) has equal widths, so height
    /// decides: 5 &gt; 3 gives 1, and depth is never read. The unitVar argument is not read.
    /// </summary>
    internal static int CompareSizes(Size @this, Size obj, Unit unitVar) {
      // The comparer is reached only when none of <, > and == holds for the two widths, which for
      // doubles means at least one is NaN.
      var comp = LanguagePrimitives.GenericComparer;
      var thisWidth = @this.widthValue;
      var objWidth = obj.widthValue;
      // The chained conditional yields -1, 1 or 0 for ordinary numbers and hands the NaN case to
      // the generic comparer.
      int widthResult = thisWidth < objWidth
          ? -1
          : (thisWidth > objWidth ? 1 : (thisWidth == objWidth ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisWidth, objWidth)));
      // Any nonzero width result settles the order, so height and depth are skipped.
      if (widthResult < 0)
        return widthResult;
      if (widthResult > 0)
        return widthResult;
      // A fresh comparer is fetched for each field; it is again only used when a height is NaN.
      var comp1 = LanguagePrimitives.GenericComparer;
      var thisHeight = @this.heightValue;
      var objHeight = obj.heightValue;
      int heightResult = thisHeight < objHeight
          ? -1
          : (thisHeight > objHeight ? 1 : (thisHeight == objHeight ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp1, thisHeight, objHeight)));
      if (heightResult < 0)
        return heightResult;
      if (heightResult > 0)
        return heightResult;
      // Depth is the last tiebreaker, so its result is returned directly, including 0 when all
      // three fields match.
      var comp2 = LanguagePrimitives.GenericComparer;
      var thisDepth = @this.depthValue;
      var objDepth = obj.depthValue;
      return thisDepth < objDepth
          ? -1
          : (thisDepth > objDepth ? 1 : (thisDepth == objDepth ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp2, thisDepth, objDepth)));
    }

    /// <summary>
    /// Applies the same width, height, depth order as CompareSizes, but any NaN comparison goes to
    /// the caller's comparer, so a caller can pick how NaN is ranked.
    /// </summary>
    internal static int CompareSizesWith(IComparer comp, Size @this, Size objTemp, Unit unitVar) {
      var thisWidth = @this.widthValue;
      var objWidth = objTemp.widthValue;
      int widthResult = thisWidth < objWidth
          ? -1
          : (thisWidth > objWidth ? 1 : (thisWidth == objWidth ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisWidth, objWidth)));
      if (widthResult < 0)
        return widthResult;
      if (widthResult > 0)
        return widthResult;
      var thisHeight = @this.heightValue;
      var objHeight = objTemp.heightValue;
      int heightResult = thisHeight < objHeight
          ? -1
          : (thisHeight > objHeight ? 1 : (thisHeight == objHeight ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisHeight, objHeight)));
      if (heightResult < 0)
        return heightResult;
      if (heightResult > 0)
        return heightResult;
      var thisDepth = @this.depthValue;
      var objDepth = objTemp.depthValue;
      return thisDepth < objDepth
          ? -1
          : (thisDepth > objDepth ? 1 : (thisDepth == objDepth ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, thisDepth, objDepth)));
    }

    /// <summary>
    /// Orders two MinMax values by MaxY, then MinZ, then MaxZ, and falls through to the next field
    /// only on a tie. CompareMinMaxOffset uses it as the tail of its longer field sequence.
    /// </summary>
    internal static int CompareMinMaxBounds(MinMax @this, MinMax obj, Unit unitVar) {
      System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
      double thisMaxY = @this.MaxYValue;
      double objMaxY = obj.MaxYValue;
      // For ordinary doubles this gives -1, 1 or 0; only a NaN MaxY on either side reaches the
      // generic comparer.
      int maxYResult = thisMaxY < objMaxY ? -1 : (thisMaxY > objMaxY ? 1 : (thisMaxY == objMaxY ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisMaxY, objMaxY)));
      if (maxYResult < 0) 
        return maxYResult;
      if (maxYResult > 0)
        return maxYResult;
      IComparer comp1 = LanguagePrimitives.GenericComparer;
      double thisMinZ = @this.MinZValue;
      double objMinZ = obj.MinZValue;
      int minZResult = thisMinZ < objMinZ ? -1 : (thisMinZ > objMinZ ? 1 : (thisMinZ == objMinZ ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp1, thisMinZ, objMinZ)));
      if (minZResult < 0) 
        return minZResult;
      if (minZResult > 0)
        return minZResult;
      IComparer comp2 = LanguagePrimitives.GenericComparer;
      double thisMaxZ = @this.MaxZValue;
      double objMaxZ = obj.MaxZValue;
      // MaxZ is the last field here, so equal MaxY, MinZ and MaxZ yield 0.
      return thisMaxZ < objMaxZ ? -1 : (thisMaxZ > objMaxZ ? 1 : (thisMaxZ == objMaxZ ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp2, thisMaxZ, objMaxZ)));
    }

    /// <summary>
    /// Continues an ordering that the caller has already begun, where n is a prior comparison
    /// result. The fields are checked in the order MaxX, MinY, then MaxY, MinZ and MaxZ through
    /// CompareMinMaxBounds.
    /// </summary>
    internal static int CompareMinMaxOffset(MinMax @this, MinMax obj, int n, Unit unitVar) {
      // A positive n is returned unchanged. Zero or a negative n does not stop the comparison, and
      // the method goes on to compare MaxX.
      if (n > 0)
        return n;
      System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
      double thisMaxX = @this.MaxXValue;
      double objMaxX = obj.MaxXValue;
      // For example, MaxX values of 4 and 7 give -1 here, and that result is returned without
      // comparing MinY.
      int maxXResult = thisMaxX < objMaxX ? -1 : (thisMaxX > objMaxX ? 1 : (thisMaxX == objMaxX ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisMaxX, objMaxX)));
      if (maxXResult < 0) 
        return maxXResult;
      if (maxXResult > 0)
        return maxXResult;
      IComparer comp1 = LanguagePrimitives.GenericComparer;
      double thisMinY = @this.MinYValue;
      double objMinY = obj.MinYValue;
      int minYResult = thisMinY < objMinY ? -1 : (thisMinY > objMinY ? 1 : (thisMinY == objMinY ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp1, thisMinY, objMinY)));
      if (minYResult < 0) 
        return minYResult;
      // When MinY also ties, the result is whatever CompareMinMaxBounds gives for the remaining Y
      // and Z fields.
      return minYResult > 0 ? minYResult : CompareMinMaxBounds(@this, obj, null);
    }

    /// <summary>
    /// Uses the MaxY, MinZ, MaxZ order of CompareMinMaxBounds, but routes NaN cases to the caller's
    /// comparer rather than the generic one.
    /// </summary>
    internal static int CompareMinMaxWith(IComparer comp, MinMax @this, MinMax objTemp, Unit unitVar) {
      double thisMaxY = @this.MaxYValue;
      double objMaxY = objTemp.MaxYValue;
      int maxYResult = thisMaxY < objMaxY ? -1 : (thisMaxY > objMaxY ? 1 : (thisMaxY == objMaxY ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisMaxY, objMaxY)));
      if (maxYResult < 0) 
        return maxYResult;
      if (maxYResult > 0)
        return maxYResult;
      double thisMinZ = @this.MinZValue;
      double objMinZ = objTemp.MinZValue;
      int minZResult = thisMinZ < objMinZ ? -1 : (thisMinZ > objMinZ ? 1 : (thisMinZ == objMinZ ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisMinZ, objMinZ)));
      if (minZResult < 0) 
        return minZResult;
      if (minZResult > 0)
        return minZResult;
      double thisMaxZ = @this.MaxZValue;
      double objMaxZ = objTemp.MaxZValue;
      return thisMaxZ < objMaxZ ? -1 : (thisMaxZ > objMaxZ ? 1 : (thisMaxZ == objMaxZ ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisMaxZ, objMaxZ)));
    }

    /// <summary>
    /// The caller-comparer counterpart of CompareMinMaxOffset: a positive n is returned as is,
    /// otherwise MaxX, MinY and then the fields in CompareMinMaxWith decide, with the same comparer
    /// used throughout.
    /// </summary>
    internal static int CompareMinMaxWithOffset(IComparer comp, MinMax @this, MinMax objTemp, int n, Unit unitVar) {
      if (n > 0)
        return n;
      double thisMaxX = @this.MaxXValue;
      double objMaxX = objTemp.MaxXValue;
      int maxXResult = thisMaxX < objMaxX ? -1 : (thisMaxX > objMaxX ? 1 : (thisMaxX == objMaxX ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisMaxX, objMaxX)));
      if (maxXResult < 0) 
        return maxXResult;
      if (maxXResult > 0)
        return maxXResult;
      double thisMinY = @this.MinYValue;
      double objMinY = objTemp.MinYValue;
      int minYResult = thisMinY < objMinY ? -1 : (thisMinY > objMinY ? 1 : (thisMinY == objMinY ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, thisMinY, objMinY)));
      if (minYResult < 0)
        return minYResult;
      // A MinY tie hands the rest of the comparison to CompareMinMaxWith with the same comparer.
      return minYResult > 0 ? minYResult : CompareMinMaxWith(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Tests MinY, MaxY, MinZ and MaxZ for equality; MinX and MaxX are not read here. The first
    /// mismatch makes the result false.
    /// </summary>
    internal static bool MinMaxEquals(MinMax @this, MinMax obj, Unit unitVar) {
      // For doubles, x != x holds only for NaN, so each clause treats two values as equal when
      // they are == or when both are NaN. A NaN on one side only counts as unequal.
      if (@this.MinYValue == obj.MinYValue || @this.MinYValue != @this.MinYValue && obj.MinYValue != obj.MinYValue)
        return (@this.MaxYValue == obj.MaxYValue || @this.MaxYValue != @this.MaxYValue && obj.MaxYValue != obj.MaxYValue) && (@this.MinZValue == obj.MinZValue || @this.MinZValue != @this.MinZValue && obj.MinZValue != obj.MinZValue) && (@this.MaxZValue == obj.MaxZValue || @this.MaxZValue != @this.MaxZValue && obj.MaxZValue != obj.MaxZValue);
      return false;
    }

    /// <summary>
    /// Recurses into the given subnode when it is Some, and otherwise returns oNode itself. F#
    /// represents None as null, so the type pattern fails exactly for None.
    /// </summary>
    internal static OctreeNode<c> FindNodeContainingOrSelf<c>(
      I3DCoordinate pos,
      OctreeNode<c> oNode,
      FSharpOption<OctreeNode<c>> subnode)
      where c : I3DCoordinate
    {
      // child.Value is the wrapped node, and the search restarts from it through
      // FindNodeContaining.
      return !(subnode is FSharpOption<OctreeNode<c>> child) ? oNode : FindNodeContaining(pos, child.Value);
    }

    /// <summary>
    /// Descends from oNode toward pos. A node whose NodeTypeValue is not the Tree case is returned
    /// as the answer. A Tree node passes its TreeNode payload, together with pos and oNode, to
    /// FindNodeInTree.
    /// </summary>
    internal static OctreeNode<c> FindNodeContaining<c>(I3DCoordinate pos, OctreeNode<c> oNode) where c : I3DCoordinate
    {
      NodeType<c> nodeType = oNode.NodeTypeValue;
      // The recursion ends at the first node that is not a Tree, so the result is never an
      // internal tree node reached by this path alone.
      return !(nodeType is NodeType<c>.Tree tree) ? oNode : FindNodeInTree<c>(pos, oNode, tree.item);
    }

    /// <summary>
    /// Wraps the six query limits in a node predicate that tests box overlap. The result is
    /// suitable as the func argument of CollectMatchingNode.
    /// </summary>
    internal static FSharpFunc<OctreeNode<c>, bool> CreateBoundsFilter<c>(
      double minX,
      double maxX,
      double minY,
      double maxY,
      double minZ,
      double maxZ)
      where c : I3DCoordinate
    {
      // The limits are captured by value in the closure, so later changes to the caller's
      // variables do not affect it.
      return new BoundsOverlapFilter<c>(minX, maxX, minY, maxY, minZ, maxZ);
    }

    /// <summary>
    /// Returns the leaf's elements whose squared distance to pt is strictly below dist squared.
    /// SeqModule.Filter is lazy, so the distance test runs only as the result is enumerated.
    /// </summary>
    internal static IEnumerable<a> FilterWithinDistance<a>(I3DCoordinate pt, double dist, LeafNode<a> lNode) where a : I3DCoordinate
    {
      FSharpList<a> elements = lNode.elementList;
      // Squaring both sides avoids a square root. With dist = 2 the threshold is 4: a point at
      // distance exactly 2 is dropped, and a negative dist acts like its absolute value.
      return SeqModule.Filter(new DistanceFilterAlt<a>(pt, dist), elements);
    }

    /// <summary>
    /// Folds the present children of tNode into results, one at a time from the first child slot to
    /// the last. Each child goes through CollectMatchingNode, which calls back here for any child
    /// that is itself a tree.
    /// </summary>
    internal static FSharpList<OctreeNode<a>> CollectMatchingNodes<a>(
        FSharpFunc<OctreeNode<a>, bool> func,
        FSharpList<OctreeNode<a>> results,
        TreeNode<a> tNode)
        where a : I3DCoordinate
    {
      // The fold closure captures func, so every level of the recursion applies the same
      // predicate.
      FSharpFunc<FSharpList<OctreeNode<a>>, FSharpFunc<OctreeNode<a>, FSharpList<OctreeNode<a>>>> folder = new CollectNodesFold<a>(func);
      var identity = OptionIdentityFunc<a>.Instance;
      // Choose with an identity function keeps the Some values and drops None slots, so only
      // existing children are visited.
      OctreeNode<a>[] children = ArrayModule.Choose<FSharpOption<OctreeNode<a>>, OctreeNode<a>>(identity, tNode.childSlots);
      // results is the fold's starting accumulator, and each child's output feeds the next. An
      // empty child array returns results unchanged.
      return ArrayModule.Fold<OctreeNode<a>, FSharpList<OctreeNode<a>>>(folder, results, children);
    }

    /// <summary>
    /// Adds to results the leaves under node that func accepts, with pruning. A node rejected by
    /// func is skipped together with everything beneath it. An accepted non-tree node is prepended,
    /// and an accepted tree node is not added itself; its children are searched instead.
    /// </summary>
    internal static FSharpList<OctreeNode<a>> CollectMatchingNode<a>(
      FSharpFunc<OctreeNode<a>, bool> func,
      FSharpList<OctreeNode<a>> results,
      OctreeNode<a> node)
      where a : I3DCoordinate
    {
      // Rejection returns the accumulator untouched, which is what prunes the subtree.
      if (!func.Invoke(node))
        return results;
      NodeType<a> nodeType = node.NodeTypeValue;
      // Cons prepends, so leaves end up in reverse order of visiting: the last leaf reached is at
      // the head.
      return !(nodeType is NodeType<a>.Tree tree) ? FSharpList<OctreeNode<a>>.Cons(node, results) : CollectMatchingNodes<a>(func, results, tree.item);
    }

    /// <summary>
    /// Same Some/None dispatch as FindNodeContainingOrSelf, but descends through
    /// FindNodeContainingAlt.
    /// </summary>
    internal static OctreeNode<c> FindNodeContainingOrSelfAlt<c>(
      I3DCoordinate pos,
      OctreeNode<c> oNode,
      FSharpOption<OctreeNode<c>> subnode)
      where c : I3DCoordinate
    {
      return !(subnode is FSharpOption<OctreeNode<c>> child) ? oNode : FindNodeContainingAlt(pos, child.Value);
    }

    /// <summary>
    /// Same leaf check as FindNodeContaining, but tree nodes go to FindNodeInTreeAlt.
    /// </summary>
    internal static OctreeNode<c> FindNodeContainingAlt<c>(I3DCoordinate pos, OctreeNode<c> oNode) where c : I3DCoordinate
    {
      NodeType<c> nodeType = oNode.NodeTypeValue;
      return !(nodeType is NodeType<c>.Tree tree) ? oNode : FindNodeInTreeAlt<c>(pos, oNode, tree.item);
    }

    /// <summary>
    /// Dispatches a Some subnode to FindNodeContainingB and returns oNode for None.
    /// </summary>
    internal static OctreeNode<c> FindNodeContainingOrSelfB<c>(
      I3DCoordinate pos,
      OctreeNode<c> oNode,
      FSharpOption<OctreeNode<c>> subnode)
      where c : I3DCoordinate
    {
      return !(subnode is FSharpOption<OctreeNode<c>> child) ? oNode : FindNodeContainingB(pos, child.Value);
    }

    /// <summary>
    /// Returns a non-tree node and sends a tree node's payload to FindNodeInTreeB.
    /// </summary>
    internal static OctreeNode<c> FindNodeContainingB<c>(I3DCoordinate pos, OctreeNode<c> oNode) where c : I3DCoordinate
    {
      NodeType<c> nodeType = oNode.NodeTypeValue;
      return !(nodeType is NodeType<c>.Tree tree) ? oNode : FindNodeInTreeB<c>(pos, oNode, tree.item);
    }

    /// <summary>
    /// Dispatches a Some subnode to FindNodeContainingC and returns oNode for None.
    /// </summary>
    internal static OctreeNode<c> FindNodeContainingOrSelfC<c>(
      I3DCoordinate pos,
      OctreeNode<c> oNode,
      FSharpOption<OctreeNode<c>> subnode)
      where c : I3DCoordinate
    {
      return !(subnode is FSharpOption<OctreeNode<c>> child) ? oNode : FindNodeContainingC(pos, child.Value);
    }

    /// <summary>
    /// Returns a non-tree node and sends a tree node's payload to FindNodeInTreeC.
    /// </summary>
    internal static OctreeNode<c> FindNodeContainingC<c>(I3DCoordinate pos, OctreeNode<c> oNode) where c : I3DCoordinate
    {
      NodeType<c> nodeType = oNode.NodeTypeValue;
      return !(nodeType is NodeType<c>.Tree tree) ? oNode : FindNodeInTreeC<c>(pos, oNode, tree.item);
    }

    /// <summary>
    /// Builds the same strict overlap predicate as CreateBoundsFilter from the
    /// BoundsOverlapFilterAlt class.
    /// </summary>
    internal static FSharpFunc<OctreeNode<c>, bool> CreateBoundsFilterAlt<c>(
      double minX,
      double maxX,
      double minY,
      double maxY,
      double minZ,
      double maxZ)
      where c : I3DCoordinate
    {
      return new BoundsOverlapFilterAlt<c>(minX, maxX, minY, maxY, minZ, maxZ);
    }

    /// <summary>
    /// Lazy distance filter over a leaf's elements with a strict threshold of dist squared, using
    /// DistanceFilterInRange.
    /// </summary>
    internal static IEnumerable<a> FilterWithinRange<a>(I3DCoordinate pt, double dist, LeafNode<a> lNode) where a : I3DCoordinate
    {
      FSharpList<a> elements = lNode.elementList;
      return SeqModule.Filter(new DistanceFilterInRange<a>(pt, dist), elements);
    }

    /// <summary>
    /// Same child fold as CollectMatchingNodes, but it recurses through CollectMatchingNodeAlt via
    /// CollectNodesFoldAlt.
    /// </summary>
    internal static FSharpList<OctreeNode<a>> CollectMatchingNodesAlt<a>(
        FSharpFunc<OctreeNode<a>, bool> func,
        FSharpList<OctreeNode<a>> results,
        TreeNode<a> tNode)
        where a : I3DCoordinate
    {
      FSharpFunc<FSharpList<OctreeNode<a>>, FSharpFunc<OctreeNode<a>, FSharpList<OctreeNode<a>>>> folder = new CollectNodesFoldAlt<a>(func);
      OctreeNode<a>[] children = ArrayModule.Choose<FSharpOption<OctreeNode<a>>, OctreeNode<a>>(OptionIdentityFuncAlt<a>.Instance, tNode.childSlots);
      return ArrayModule.Fold<OctreeNode<a>, FSharpList<OctreeNode<a>>>(folder, results, children);
    }

    /// <summary>
    /// Same prune, prepend or recurse logic as CollectMatchingNode, paired with
    /// CollectMatchingNodesAlt.
    /// </summary>
    internal static FSharpList<OctreeNode<a>> CollectMatchingNodeAlt<a>(
      FSharpFunc<OctreeNode<a>, bool> func,
      FSharpList<OctreeNode<a>> results,
      OctreeNode<a> node)
      where a : I3DCoordinate
    {
      if (!func.Invoke(node))
        return results;
      NodeType<a> nodeType = node.NodeTypeValue;
      return !(nodeType is NodeType<a>.Tree tree) ? FSharpList<OctreeNode<a>>.Cons(node, results) : CollectMatchingNodesAlt<a>(func, results, tree.item);
    }

    /// <summary>
    /// Builds the strict box-overlap predicate from the BoundsOverlapFilterB class.
    /// </summary>
    internal static FSharpFunc<OctreeNode<c>, bool> CreateBoundsFilterB<c>(
      double minX,
      double maxX,
      double minY,
      double maxY,
      double minZ,
      double maxZ)
      where c : I3DCoordinate
    {
      return new BoundsOverlapFilterB<c>(minX, maxX, minY, maxY, minZ, maxZ);
    }

    /// <summary>
    /// Keeps leaf elements strictly closer to pt than range. The result is lazy, and range is
    /// squared, so its sign does not matter.
    /// </summary>
    internal static IEnumerable<a> FilterWithinRangeB<a>(I3DCoordinate pt, double range, LeafNode<a> lNode) where a : I3DCoordinate
    {
      FSharpList<a> elements = lNode.elementList;
      return SeqModule.Filter(new RangeFilter<a>(pt, range), elements);
    }

    /// <summary>
    /// Child fold for the B family; None slots are dropped and each child goes through
    /// CollectMatchingNodeB.
    /// </summary>
    internal static FSharpList<OctreeNode<a>> CollectMatchingNodesB<a>(
        FSharpFunc<OctreeNode<a>, bool> func,
        FSharpList<OctreeNode<a>> results,
        TreeNode<a> tNode)
        where a : I3DCoordinate
    {
      FSharpFunc<FSharpList<OctreeNode<a>>, FSharpFunc<OctreeNode<a>, FSharpList<OctreeNode<a>>>> folder = new CollectNodesFoldB<a>(func);
      OctreeNode<a>[] children = ArrayModule.Choose<FSharpOption<OctreeNode<a>>, OctreeNode<a>>(OptionIdentityFuncB<a>.Instance, tNode.childSlots);
      return ArrayModule.Fold<OctreeNode<a>, FSharpList<OctreeNode<a>>>(folder, results, children);
    }

    /// <summary>
    /// B-family counterpart of CollectMatchingNode: it prunes on func, prepends accepted leaves and
    /// recurses into accepted trees.
    /// </summary>
    internal static FSharpList<OctreeNode<a>> CollectMatchingNodeB<a>(
      FSharpFunc<OctreeNode<a>, bool> func,
      FSharpList<OctreeNode<a>> results,
      OctreeNode<a> node)
      where a : I3DCoordinate
    {
      if (!func.Invoke(node))
        return results;
      NodeType<a> nodeType = node.NodeTypeValue;
      return !(nodeType is NodeType<a>.Tree tree) ? FSharpList<OctreeNode<a>>.Cons(node, results) : CollectMatchingNodesB<a>(func, results, tree.item);
    }

    /// <summary>
    /// Two-argument closure over FindNodeContaining. It derives from OptimizedClosures so that F#
    /// can call it with both arguments at once rather than in curried steps.
    /// </summary>
    internal sealed class FindNodeContainingFunc<c> : OptimizedClosures.FSharpFunc<I3DCoordinate, OctreeNode<c>, OctreeNode<c>>
      where c : I3DCoordinate
    {
      /// <summary>
      /// A single shared instance per type argument is enough, because the closure captures no
      /// state.
      /// </summary>
      internal static readonly FindNodeContainingFunc<c> Instance = new FindNodeContainingFunc<c>();

      public override OctreeNode<c> Invoke(I3DCoordinate pos, OctreeNode<c> oNode)
      {
        return OctreeHelpers.FindNodeContaining<c>(pos, oNode);
      }
    }

    /// <summary>
    /// Hands out the shared FindNodeContainingFunc closure for a requested type argument. It holds
    /// no data itself, which lets a non-generic object stand in for a generic function.
    /// </summary>
    internal sealed class FindNodeContainingFactory
    {
      internal static readonly FindNodeContainingFactory Instance = new FindNodeContainingFactory();

      /// <summary>
      /// Returns the singleton, seen as a curried function of position then node.
      /// </summary>
      internal FSharpFunc<I3DCoordinate, FSharpFunc<OctreeNode<c>, OctreeNode<c>>> DirectInvoke<c>()
          where c : I3DCoordinate
      {
        return FindNodeContainingFunc<c>.Instance;
      }
    }

    /// <summary>
    /// Forwards each call to Inner, giving the partially applied search a concrete one-argument
    /// type.
    /// </summary>
    internal sealed class NodeFuncWrapper<a> : FSharpFunc<OctreeNode<a>, OctreeNode<a>>
        where a : I3DCoordinate
    {
      public FSharpFunc<OctreeNode<a>, OctreeNode<a>> Inner;

      internal NodeFuncWrapper(FSharpFunc<OctreeNode<a>, OctreeNode<a>> inner)
      {
        Inner = inner;
      }

      public override OctreeNode<a> Invoke(OctreeNode<a> node)
      {
        return Inner.Invoke(node);
      }
    }

    /// <summary>
    /// Curried front end for the node search. Applying a position yields a function from node to
    /// containing node.
    /// </summary>
    internal sealed class FindNodeContainingPartial<a> : FSharpFunc<I3DCoordinate, FSharpFunc<OctreeNode<a>, OctreeNode<a>>>
        where a : I3DCoordinate
    {
      /// <summary>
      /// Typed as object but cast to FindNodeContainingFactory on each call; any other object makes
      /// Invoke throw InvalidCastException.
      /// </summary>
      public object internalFindNodeContaining;

      internal FindNodeContainingPartial(object internalFindNodeContaining)
      {
        this.internalFindNodeContaining = internalFindNodeContaining;
      }

      public override FSharpFunc<OctreeNode<a>, OctreeNode<a>> Invoke(I3DCoordinate pos)
      {
        // Applying pos to the two-argument closure partially applies it, and the node argument is
        // supplied when the wrapper is invoked later.
        FSharpFunc<OctreeNode<a>, OctreeNode<a>> inner = ((FindNodeContainingFactory)internalFindNodeContaining).DirectInvoke<a>().Invoke(pos);
        return new NodeFuncWrapper<a>(inner);
      }
    }

    /// <summary>
    /// Maps an element to its squared distance from the captured pt. It suits sorting or ranking
    /// where only relative distance matters.
    /// </summary>
    internal sealed class SqDistanceFunc<a>
      : FSharpFunc<a, double>
        where a : I3DCoordinate
    {
      public I3DCoordinate pt;

      internal SqDistanceFunc(I3DCoordinate pt)
      {
        this.pt = pt;
      }

      public override double Invoke(a pt2)
      {
        return CoordinateExtensionsFSharp.SqDistanceToPoint(pt, pt2);
      }
    }

    /// <summary>
    /// Predicate that keeps an element whose squared distance to pt is strictly below dist squared.
    /// </summary>
    internal sealed class DistanceFilter<a> : FSharpFunc<a, bool>
        where a : I3DCoordinate
    {
      public I3DCoordinate pt;
      public double dist;

      internal DistanceFilter(I3DCoordinate pt, double dist)
      {
        this.pt = pt;
        this.dist = dist;
      }

      public override bool Invoke(a pn)
      {
        // With dist = 3 the cutoff is 9, so a squared distance of 9 is rejected and 8.99 is kept.
        return CoordinateExtensionsFSharp.SqDistanceToPoint(pt, pn) < dist * dist;
      }
    }

    /// <summary>
    /// Node predicate for strict overlap between the node's bounds and the captured box, checked on
    /// each axis in turn.
    /// </summary>
    internal sealed class BoundsOverlapFilter<c> : FSharpFunc<OctreeNode<c>, bool>
        where c : I3DCoordinate
    {
      public double minX;
      public double maxX;
      public double minY;
      public double maxY;
      public double minZ;
      public double maxZ;

      internal BoundsOverlapFilter(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
      {
        this.minX = minX;
        this.maxX = maxX;
        this.minY = minY;
        this.maxY = maxY;
        this.minZ = minZ;
        this.maxZ = maxZ;
      }

      public override bool Invoke(OctreeNode<c> node)
      {
        // Every inequality is strict, so a node that only touches the box passes nothing. For
        // example, node bounds with MaxX = 5 against a query with minX = 5 fail, because 5 > 5 is
        // false. getBounds is called again for each test, and && stops at the first failing axis.
        return node.getBounds().MinXValue < maxX && node.getBounds().MaxXValue > minX &&
            node.getBounds().MinYValue < maxY && node.getBounds().MaxYValue > minY &&
            node.getBounds().MinZValue < maxZ && node.getBounds().MaxZValue > minZ;
      }
    }

    /// <summary>
    /// Same strict squared-distance test as DistanceFilter; FilterWithinDistance builds its filter
    /// from this class.
    /// </summary>
    internal sealed class DistanceFilterAlt<a> : FSharpFunc<a, bool>
        where a : I3DCoordinate
    {
      public I3DCoordinate pt;
      public double dist;

      internal DistanceFilterAlt(I3DCoordinate pt, double dist)
      {
        this.pt = pt;
        this.dist = dist;
      }

      public override bool Invoke(a pn)
      {
        return CoordinateExtensionsFSharp.SqDistanceToPoint(pt, pn) < dist * dist;
      }
    }

    /// <summary>
    /// Stateless closure that returns Octree.containedPoints for a node, shared through Instance.
    /// </summary>
    internal sealed class ContainedPointsFunc<a> : FSharpFunc<OctreeNode<a>, IEnumerable<a>>
        where a : I3DCoordinate
    {
      internal static readonly ContainedPointsFunc<a> Instance = new ContainedPointsFunc<a>();

      public override IEnumerable<a> Invoke(OctreeNode<a> oNode)
      {
        return Octree.containedPoints<a>(oNode);
      }
    }

    /// <summary>
    /// Fold step for CollectMatchingNodes. The accumulator comes first and the child second,
    /// matching the argument order ArrayModule.Fold uses.
    /// </summary>
    internal sealed class CollectNodesFold<a> : OptimizedClosures.FSharpFunc<FSharpList<OctreeNode<a>>, OctreeNode<a>, FSharpList<OctreeNode<a>>>
      where a : I3DCoordinate
    {
      public FSharpFunc<OctreeNode<a>, bool> func;

      internal CollectNodesFold(FSharpFunc<OctreeNode<a>, bool> func)
      {
        this.func = func;
      }

      public override FSharpList<OctreeNode<a>> Invoke(FSharpList<OctreeNode<a>> res, OctreeNode<a> chld)
      {
        // This call closes the mutual recursion: a child that is a tree leads back into
        // CollectMatchingNodes.
        return OctreeHelpers.CollectMatchingNode<a>(func, res, chld);
      }
    }

    /// <summary>
    /// Identity on optional nodes. Passed to ArrayModule.Choose, it keeps the present children and
    /// drops empty slots.
    /// </summary>
    internal sealed class OptionIdentityFunc<a> : FSharpFunc<FSharpOption<OctreeNode<a>>, FSharpOption<OctreeNode<a>>>
        where a : I3DCoordinate
    {
      internal static readonly OptionIdentityFunc<a> Instance = new OptionIdentityFunc<a>();

      public override FSharpOption<OctreeNode<a>> Invoke(FSharpOption<OctreeNode<a>> x)
      {
        return x;
      }
    }

    /// <summary>
    /// Two-argument closure over FindNodeContainingAlt, shared through a stateless singleton.
    /// </summary>
    internal sealed class FindNodeContainingAltFunc<c> : OptimizedClosures.FSharpFunc<I3DCoordinate, OctreeNode<c>, OctreeNode<c>>
      where c : I3DCoordinate
    {
      internal static readonly FindNodeContainingAltFunc<c> Instance = new FindNodeContainingAltFunc<c>();

      public override OctreeNode<c> Invoke(I3DCoordinate pos, OctreeNode<c> oNode)
      {
        return OctreeHelpers.FindNodeContainingAlt<c>(pos, oNode);
      }
    }

    /// <summary>
    /// Returns FindNodeContainingAltFunc's singleton as a curried function for the requested type
    /// argument.
    /// </summary>
    internal sealed class FindNodeContainingAltFactory
    {
      internal static readonly FindNodeContainingAltFactory Instance = new FindNodeContainingAltFactory();

      internal FSharpFunc<I3DCoordinate, FSharpFunc<OctreeNode<c>, OctreeNode<c>>> DirectInvoke<c>()
        where c : I3DCoordinate
      {
        return FindNodeContainingAltFunc<c>.Instance;
      }
    }

    /// <summary>
    /// Forwards calls to Inner for the Alt search family.
    /// </summary>
    internal sealed class NodeFuncWrapperAlt<a> : FSharpFunc<OctreeNode<a>, OctreeNode<a>>
      where a : I3DCoordinate
    {
      public FSharpFunc<OctreeNode<a>, OctreeNode<a>> Inner;

      internal NodeFuncWrapperAlt(FSharpFunc<OctreeNode<a>, OctreeNode<a>> inner)
      {
        Inner = inner;
      }

      public override OctreeNode<a> Invoke(OctreeNode<a> node)
      {
        return Inner.Invoke(node);
      }
    }

    /// <summary>
    /// Curried front end for the Alt search. Its object field must hold a
    /// FindNodeContainingAltFactory, or the cast in Invoke throws.
    /// </summary>
    internal sealed class FindNodeContainingAltPartial<a> : FSharpFunc<I3DCoordinate, FSharpFunc<OctreeNode<a>, OctreeNode<a>>>
      where a : I3DCoordinate
    {
      public object internalFindNodeContaining;

      internal FindNodeContainingAltPartial(object internalFindNodeContaining)
      {
        this.internalFindNodeContaining = internalFindNodeContaining;
      }

      public override FSharpFunc<OctreeNode<a>, OctreeNode<a>> Invoke(I3DCoordinate pos)
      {
        // Partially applies pos to the Alt closure and wraps the result so that the node can be
        // supplied later.
        FSharpFunc<OctreeNode<a>, OctreeNode<a>> inner = ((FindNodeContainingAltFactory)internalFindNodeContaining).DirectInvoke<a>().Invoke(pos);
        return new NodeFuncWrapperAlt<a>(inner);
      }
    }

    /// <summary>
    /// Maps an element to its squared distance from the captured pt, like SqDistanceFunc.
    /// </summary>
    internal sealed class SqDistanceFuncAlt<a> : FSharpFunc<a, double> where a : I3DCoordinate
    {
      public I3DCoordinate pt;

      internal SqDistanceFuncAlt(I3DCoordinate pt)
      {
        this.pt = pt;
      }

      public override double Invoke(a pt2)
      {
        return CoordinateExtensionsFSharp.SqDistanceToPoint(pt, pt2);
      }
    }

    /// <summary>
    /// Strict squared-distance predicate: keeps elements whose squared distance to pt is below d
    /// times d.
    /// </summary>
    internal sealed class DistanceFilterSquared<a> : FSharpFunc<a, bool>
        where a : I3DCoordinate
    {
      public I3DCoordinate pt;
      public double d;

      internal DistanceFilterSquared(I3DCoordinate pt, double d)
      {
        this.pt = pt;
        this.d = d;
      }

      public override bool Invoke(a pn)
      {
        return CoordinateExtensionsFSharp.SqDistanceToPoint(pt, pn) < d * d;
      }
    }

    /// <summary>
    /// Two-argument closure over FindNodeContainingB, shared through a singleton since it captures
    /// nothing.
    /// </summary>
    internal sealed class FindNodeInnerFunc<c> : OptimizedClosures.FSharpFunc<I3DCoordinate, OctreeNode<c>, OctreeNode<c>>
      where c : I3DCoordinate
    {
      internal static readonly FindNodeInnerFunc<c> Instance = new FindNodeInnerFunc<c>();

      public override OctreeNode<c> Invoke(I3DCoordinate pos, OctreeNode<c> oNode)
      {
        return OctreeHelpers.FindNodeContainingB<c>(pos, oNode);
      }
    }

    /// <summary>
    /// Returns FindNodeInnerFunc's singleton as a curried function for the requested type argument.
    /// </summary>
    internal sealed class FindNodeInnerFactory
    {
      internal static readonly FindNodeInnerFactory Instance = new FindNodeInnerFactory();

      internal FSharpFunc<I3DCoordinate, FSharpFunc<OctreeNode<c>, OctreeNode<c>>> DirectInvoke<c>()
          where c : I3DCoordinate
      {
        return FindNodeInnerFunc<c>.Instance;
      }
    }

    /// <summary>
    /// Forwards calls to Inner for the B search family.
    /// </summary>
    internal sealed class NodeFuncWrapperB<a> : FSharpFunc<OctreeNode<a>, OctreeNode<a>>
      where a : I3DCoordinate
    {
      public FSharpFunc<OctreeNode<a>, OctreeNode<a>> Inner;

      internal NodeFuncWrapperB(FSharpFunc<OctreeNode<a>, OctreeNode<a>> inner)
      {
        Inner = inner;
      }

      public override OctreeNode<a> Invoke(OctreeNode<a> node)
      {
        return Inner.Invoke(node);
      }
    }

    /// <summary>
    /// Curried front end for the B search. The object field is cast to FindNodeInnerFactory
    /// whenever a position is applied.
    /// </summary>
    internal sealed class FindNodeInnerPartial<a> : FSharpFunc<I3DCoordinate, FSharpFunc<OctreeNode<a>, OctreeNode<a>>>
        where a : I3DCoordinate
    {
      public object internalFindNodeContaining;

      internal FindNodeInnerPartial(object internalFindNodeContaining)
      {
        this.internalFindNodeContaining = internalFindNodeContaining;
      }

      public override FSharpFunc<OctreeNode<a>, OctreeNode<a>> Invoke(I3DCoordinate pos)
      {
        // Partially applies pos, and the returned wrapper finishes the search once it is given a
        // node.
        FSharpFunc<OctreeNode<a>, OctreeNode<a>> inner = ((FindNodeInnerFactory)internalFindNodeContaining).DirectInvoke<a>().Invoke(pos);
        return new NodeFuncWrapperB<a>(inner);
      }
    }

    /// <summary>
    /// Strict squared-distance predicate with cutoff d squared, the same test as
    /// DistanceFilterSquared.
    /// </summary>
    internal sealed class DistanceFilterSquaredAlt<a> : FSharpFunc<a, bool>
        where a : I3DCoordinate
    {
      public I3DCoordinate pt;
      public double d;

      internal DistanceFilterSquaredAlt(I3DCoordinate pt, double d)
      {
        this.pt = pt;
        this.d = d;
      }

      public override bool Invoke(a pn)
      {
        return CoordinateExtensionsFSharp.SqDistanceToPoint(pt, pn) < d * d;
      }
    }

    /// <summary>
    /// Two-argument closure over FindNodeContainingC, shared through a singleton.
    /// </summary>
    internal sealed class FindNodeDeepFunc<c> : OptimizedClosures.FSharpFunc<I3DCoordinate, OctreeNode<c>, OctreeNode<c>>
      where c : I3DCoordinate
    {
      internal static readonly FindNodeDeepFunc<c> Instance = new FindNodeDeepFunc<c>();

      public override OctreeNode<c> Invoke(I3DCoordinate pos, OctreeNode<c> oNode)
      {
        return OctreeHelpers.FindNodeContainingC<c>(pos, oNode);
      }
    }

    /// <summary>
    /// Returns FindNodeDeepFunc's singleton as a curried function for the requested type argument.
    /// </summary>
    internal sealed class FindNodeDeepFactory
    {
      internal static readonly FindNodeDeepFactory Instance = new FindNodeDeepFactory();

      internal FSharpFunc<I3DCoordinate, FSharpFunc<OctreeNode<c>, OctreeNode<c>>> DirectInvoke<c>()
          where c : I3DCoordinate
      {
        return FindNodeDeepFunc<c>.Instance;
      }
    }

    /// <summary>
    /// Forwards calls to Inner for the C search family.
    /// </summary>
    internal sealed class NodeFuncWrapperC<a> : FSharpFunc<OctreeNode<a>, OctreeNode<a>>
      where a : I3DCoordinate
    {
      public FSharpFunc<OctreeNode<a>, OctreeNode<a>> Inner;

      internal NodeFuncWrapperC(FSharpFunc<OctreeNode<a>, OctreeNode<a>> inner)
      {
        Inner = inner;
      }

      public override OctreeNode<a> Invoke(OctreeNode<a> node)
      {
        return Inner.Invoke(node);
      }
    }

    /// <summary>
    /// Curried front end for the C search. Its object field must be a FindNodeDeepFactory, or the
    /// cast in Invoke throws.
    /// </summary>
    internal sealed class FindNodeDeepPartial<a> : FSharpFunc<I3DCoordinate, FSharpFunc<OctreeNode<a>, OctreeNode<a>>>
        where a : I3DCoordinate
    {
      public object internalFindNodeContaining;

      internal FindNodeDeepPartial(object internalFindNodeContaining)
      {
        this.internalFindNodeContaining = internalFindNodeContaining;
      }

      public override FSharpFunc<OctreeNode<a>, OctreeNode<a>> Invoke(I3DCoordinate pos)
      {
        // Partially applies pos to the C closure and wraps the result so that the node can be
        // given later.
        FSharpFunc<OctreeNode<a>, OctreeNode<a>> inner = ((FindNodeDeepFactory)internalFindNodeContaining).DirectInvoke<a>().Invoke(pos);
        return new NodeFuncWrapperC<a>(inner);
      }
    }

    /// <summary>
    /// Keeps elements strictly within dist of pt, compared in squared form.
    /// </summary>
    internal sealed class DistanceFilterWithin<a> : FSharpFunc<a, bool> where a : I3DCoordinate
    {
      public I3DCoordinate pt;
      public double dist;

      internal DistanceFilterWithin(I3DCoordinate pt, double dist)
      {
        this.pt = pt;
        this.dist = dist;
      }

      public override bool Invoke(a pn)
      {
        return CoordinateExtensionsFSharp.SqDistanceToPoint(pt, pn) < dist * dist;
      }
    }

    /// <summary>
    /// Strict box-overlap predicate, identical in its tests to BoundsOverlapFilter;
    /// CreateBoundsFilterAlt constructs it.
    /// </summary>
    internal sealed class BoundsOverlapFilterAlt<c> : FSharpFunc<OctreeNode<c>, bool>
        where c : I3DCoordinate
    {
      public double minX;
      public double maxX;
      public double minY;
      public double maxY;
      public double minZ;
      public double maxZ;

      internal BoundsOverlapFilterAlt(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
      {
        this.minX = minX;
        this.maxX = maxX;
        this.minY = minY;
        this.maxY = maxY;
        this.minZ = minZ;
        this.maxZ = maxZ;
      }

      public override bool Invoke(OctreeNode<c> node)
      {
        return node.getBounds().MinXValue < maxX && node.getBounds().MaxXValue > minX &&
            node.getBounds().MinYValue < maxY && node.getBounds().MaxYValue > minY &&
            node.getBounds().MinZValue < maxZ && node.getBounds().MaxZValue > minZ;
      }
    }

    /// <summary>
    /// Strict squared-distance predicate used by FilterWithinRange; a point exactly dist away is
    /// excluded.
    /// </summary>
    internal sealed class DistanceFilterInRange<a> : FSharpFunc<a, bool> where a : I3DCoordinate
    {
      public I3DCoordinate pt;
      public double dist;

      internal DistanceFilterInRange(I3DCoordinate pt, double dist)
      {
        this.pt = pt;
        this.dist = dist;
      }

      public override bool Invoke(a pn)
      {
        return CoordinateExtensionsFSharp.SqDistanceToPoint(pt, pn) < dist * dist;
      }
    }

    /// <summary>
    /// Stateless singleton that returns Octree.containedPoints for a node.
    /// </summary>
    internal sealed class ContainedPointsFuncAlt<a> : FSharpFunc<OctreeNode<a>, IEnumerable<a>>
        where a : I3DCoordinate
    {
      internal static readonly ContainedPointsFuncAlt<a> Instance = new ContainedPointsFuncAlt<a>();

      public override IEnumerable<a> Invoke(OctreeNode<a> oNode)
      {
        return Octree.containedPoints<a>(oNode);
      }
    }

    /// <summary>
    /// Fold step that sends each child to CollectMatchingNodeAlt with the captured predicate,
    /// keeping the accumulator first.
    /// </summary>
    internal sealed class CollectNodesFoldAlt<a> : OptimizedClosures.FSharpFunc<FSharpList<OctreeNode<a>>, OctreeNode<a>, FSharpList<OctreeNode<a>>>
      where a : I3DCoordinate
    {
      public FSharpFunc<OctreeNode<a>, bool> func;

      internal CollectNodesFoldAlt(FSharpFunc<OctreeNode<a>, bool> func)
      {
        this.func = func;
      }

      public override FSharpList<OctreeNode<a>> Invoke(FSharpList<OctreeNode<a>> res, OctreeNode<a> chld)
      {
        return OctreeHelpers.CollectMatchingNodeAlt<a>(func, res, chld);
      }
    }

    /// <summary>
    /// Identity on optional nodes, used with Choose in CollectMatchingNodesAlt to drop empty child
    /// slots.
    /// </summary>
    internal sealed class OptionIdentityFuncAlt<a> : FSharpFunc<FSharpOption<OctreeNode<a>>, FSharpOption<OctreeNode<a>>>
        where a : I3DCoordinate
    {
      internal static readonly OptionIdentityFuncAlt<a> Instance = new OptionIdentityFuncAlt<a>();

      public override FSharpOption<OctreeNode<a>> Invoke(FSharpOption<OctreeNode<a>> x)
      {
        return x;
      }
    }

    /// <summary>
    /// Strict box-overlap predicate built by CreateBoundsFilterB. A node passes only when its
    /// bounds overlap the box with nonzero extent on all three axes.
    /// </summary>
    internal sealed class BoundsOverlapFilterB<c> : FSharpFunc<OctreeNode<c>, bool>
        where c : I3DCoordinate
    {
      public double minX;
      public double maxX;
      public double minY;
      public double maxY;
      public double minZ;
      public double maxZ;

      internal BoundsOverlapFilterB(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
      {
        this.minX = minX;
        this.maxX = maxX;
        this.minY = minY;
        this.maxY = maxY;
        this.minZ = minZ;
        this.maxZ = maxZ;
      }

      public override bool Invoke(OctreeNode<c> node)
      {
        return node.getBounds().MinXValue < maxX && node.getBounds().MaxXValue > minX &&
            node.getBounds().MinYValue < maxY && node.getBounds().MaxYValue > minY &&
            node.getBounds().MinZValue < maxZ && node.getBounds().MaxZValue > minZ;
      }
    }

    /// <summary>
    /// Keeps elements strictly within range of pt, compared as squared distance against range
    /// squared.
    /// </summary>
    internal sealed class RangeFilter<a>
      : FSharpFunc<a, bool>
        where a : I3DCoordinate
    {
      public I3DCoordinate pt;
      public double range;

      internal RangeFilter(I3DCoordinate pt, double range)
      {
        this.pt = pt;
        this.range = range;
      }

      public override bool Invoke(a pn)
      {
        return CoordinateExtensionsFSharp.SqDistanceToPoint(pt, pn) < range * range;
      }
    }

    /// <summary>
    /// Stateless singleton that returns Octree.containedPoints for a node.
    /// </summary>
    internal sealed class ContainedPointsFuncB<a> : FSharpFunc<OctreeNode<a>, IEnumerable<a>>
        where a : I3DCoordinate
    {
      internal static readonly ContainedPointsFuncB<a> Instance = new ContainedPointsFuncB<a>();

      public override IEnumerable<a> Invoke(OctreeNode<a> oNode)
      {
        return Octree.containedPoints<a>(oNode);
      }
    }

    /// <summary>
    /// Fold step for the B collection: each child goes to CollectMatchingNodeB, which may recurse
    /// back into CollectMatchingNodesB.
    /// </summary>
    internal sealed class CollectNodesFoldB<a> : OptimizedClosures.FSharpFunc<FSharpList<OctreeNode<a>>, OctreeNode<a>, FSharpList<OctreeNode<a>>>
      where a : I3DCoordinate
    {
      public FSharpFunc<OctreeNode<a>, bool> func;

      internal CollectNodesFoldB(FSharpFunc<OctreeNode<a>, bool> func)
      {
        this.func = func;
      }

      public override FSharpList<OctreeNode<a>> Invoke(FSharpList<OctreeNode<a>> res, OctreeNode<a> chld)
      {
        return OctreeHelpers.CollectMatchingNodeB<a>(func, res, chld);
      }
    }

    /// <summary>
    /// Identity on optional nodes, which lets Choose in CollectMatchingNodesB drop the None slots.
    /// </summary>
    internal sealed class OptionIdentityFuncB<a>
      : FSharpFunc<FSharpOption<OctreeNode<a>>, FSharpOption<OctreeNode<a>>>
        where a : I3DCoordinate
    {
      internal static readonly OptionIdentityFuncB<a> Instance = new OptionIdentityFuncB<a>();

      public override FSharpOption<OctreeNode<a>> Invoke(FSharpOption<OctreeNode<a>> x)
      {
        return x;
      }
    }

    /// <summary>
    /// Captures a root node and inserts each point it is given into that tree. As an FSharpFunc
    /// returning unit, it fits iteration functions over a sequence of points.
    /// </summary>
    internal sealed class InsertElementFunc<a> : FSharpFunc<a, Unit> where a : I3DCoordinate
    {
      public OctreeNode<a> root;

      internal InsertElementFunc(OctreeNode<a> root)
      {
        this.root = root;
      }

      public override Unit Invoke(a pt)
      {
        // The call mutates or extends the tree reachable from root. The constant 15 is passed
        // through to insertElementAlt as given.
        Octree.insertElementAlt<a>(pt, 15, root);
        // F# represents unit as null, so null is the unit result of the function.
        return null;
      }
    }
  }
}
