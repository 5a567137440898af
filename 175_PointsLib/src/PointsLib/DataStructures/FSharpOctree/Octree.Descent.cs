using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PointsLib.DataStructures.FSharpOctree
{
    // The descent and collection steps that the octree module (Octree.Module.cs) and its node types
    // (FSharpOctree.cs) call.
    internal static partial class Octree
    {
        /// <summary>All points held under a tree node.</summary>
        internal static IEnumerable<a> ContainedPointsOfTree<a>(TreeNode<a> tNode) where a : I3DCoordinate
        {
            return tNode.childSlots.Where(slot => slot != null).SelectMany(slot => containedPoints(slot.Value)).ToArray();
        }

        /// <summary>
        /// The deepest node on pos's path: a leaf, or a tree node whose slot for pos is empty.
        /// </summary>
        internal static OctreeNode<c> FindContainingInTree<c>(I3DCoordinate pos, OctreeNode<c> oNode, TreeNode<c> tNode) where c : I3DCoordinate
        {
            return applyToSubnode(pos, oNode, tNode, FSharpFunc<FSharpOption<OctreeNode<c>>, OctreeNode<c>>.FromConverter(
                subnode => subnode == null ? oNode : FindContainingLeafNode(pos, subnode.Value)));
        }

        /// <summary>
        /// Where an insert of pos goes: a leaf, or a tree node whose slot for pos is empty.
        /// </summary>
        internal static OctreeNode<c> FindInsertInTree<c>(I3DCoordinate pos, OctreeNode<c> oNode, TreeNode<c> tNode) where c : I3DCoordinate
        {
            return applyToSubnode(pos, oNode, tNode, FSharpFunc<FSharpOption<OctreeNode<c>>, OctreeNode<c>>.FromConverter(
                subnode => subnode == null ? oNode : FindInsertLeafNode(pos, subnode.Value)));
        }

        /// <summary>The leaf's points strictly closer than range to element.</summary>
        internal static IEnumerable<b> LeafPointsWithinRange<a, b>(a element, double range, LeafNode<b> lNode) where a : I3DCoordinate where b : I3DCoordinate
        {
            return lNode.elementList.Where(pn => CoordinateExtensionsFSharp.SqDistanceToPoint(element, pn) < range * range).ToArray();
        }
    }

    internal sealed partial class Axis
    {
        internal bool IsX => IsXAxis;
        internal bool IsY => IsYAxis;
        internal bool IsZ => IsZAxis;
    }

    internal sealed partial class OctreeNode<T>
    {
        /// <summary>The box the node covers.</summary>
        internal MinMax getBounds() => OctreeNode.calculateBounds(PositionValue, DimensionsValue);
    }
}

namespace Builders
{
    using PointsLib;
    using PointsLib.DataStructures.FSharpOctree;

    // The tree steps of the node searches in OctreeHelpers.cs.
    internal static partial class OctreeHelpers
    {
        internal static OctreeNode<c> FindNodeInTree<c>(I3DCoordinate pos, OctreeNode<c> oNode, TreeNode<c> tNode) where c : I3DCoordinate
        {
            return Octree.applyToSubnode(pos, oNode, tNode, FSharpFunc<FSharpOption<OctreeNode<c>>, OctreeNode<c>>.FromConverter(
                subnode => FindNodeContainingOrSelf(pos, oNode, subnode)));
        }

        internal static OctreeNode<c> FindNodeInTreeAlt<c>(I3DCoordinate pos, OctreeNode<c> oNode, TreeNode<c> tNode) where c : I3DCoordinate
        {
            return Octree.applyToSubnode(pos, oNode, tNode, FSharpFunc<FSharpOption<OctreeNode<c>>, OctreeNode<c>>.FromConverter(
                subnode => FindNodeContainingOrSelfAlt(pos, oNode, subnode)));
        }

        internal static OctreeNode<c> FindNodeInTreeB<c>(I3DCoordinate pos, OctreeNode<c> oNode, TreeNode<c> tNode) where c : I3DCoordinate
        {
            return Octree.applyToSubnode(pos, oNode, tNode, FSharpFunc<FSharpOption<OctreeNode<c>>, OctreeNode<c>>.FromConverter(
                subnode => FindNodeContainingOrSelfB(pos, oNode, subnode)));
        }

        internal static OctreeNode<c> FindNodeInTreeC<c>(I3DCoordinate pos, OctreeNode<c> oNode, TreeNode<c> tNode) where c : I3DCoordinate
        {
            return Octree.applyToSubnode(pos, oNode, tNode, FSharpFunc<FSharpOption<OctreeNode<c>>, OctreeNode<c>>.FromConverter(
                subnode => FindNodeContainingOrSelfC(pos, oNode, subnode)));
        }

        /// <summary>
        /// The points strictly closer than range to pt, from the leaves whose boxes overlap the
        /// cube of half-side range around pt.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<a> FindAllNeighboursInTree<a>(I3DCoordinate pt, double range, OctreeNode<a> node, TreeNode<a> tNode) where a : I3DCoordinate
        {
            var overlaps = CreateBoundsFilterB<a>(pt.X - range, pt.X + range, pt.Y - range, pt.Y + range, pt.Z - range, pt.Z + range);
            var leaves = CollectMatchingNodesB(overlaps, FSharpList<OctreeNode<a>>.Empty, tNode);
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.SelectMany(leaves, leaf =>
                leaf.NodeTypeValue is NodeType<a>.Leaf leafNode ? FilterWithinRangeB(pt, range, leafNode.item) : System.Linq.Enumerable.Empty<a>()));
        }
    }
}
