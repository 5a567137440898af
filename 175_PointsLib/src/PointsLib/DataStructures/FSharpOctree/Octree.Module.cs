/*
 * Stores 3D points in an octree whose nodes have a centre, a size, an optional parent and either a
 * leaf list of points or eight optional child slots. A child's slot index is built from three bits
 * that say whether the point is at or above the parent's centre on X, Y and Z. Nodes are changed
 * in place: leaf lists are replaced, child slots are overwritten, and a full leaf is turned into a
 * tree. Points enter through one of two inserts. insertElement grows trees down to a size limit.
 * insertElementAlt, used by createOctree, caps leaf sizes and splits full leaves. The queries find
 * the node containing a point, gather points near it by box overlap, and search for k nearest
 * neighbours with a radius that grows until enough points are found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using PointsLib;
using MathsLib;
using Microsoft.FSharp.Collections;

namespace PointsLib.DataStructures.FSharpOctree
{
    internal static partial class Octree {

        /// <summary>
        /// Returns the node centre's coordinate on the axis; an Axis that is none of X, Y or Z
        /// falls through to X.
        /// </summary>
        internal static double positionOfNodeAlongAxis<a>(
          Axis axis,
          OctreeNode<a> node) where a : PointsLib.I3DCoordinate =>
            axis.IsX
              ? node.PositionValue.X
              : axis.IsY
              ? node.PositionValue.Y
              : axis.IsZ
              ? node.PositionValue.Z
              : node.PositionValue.X;

        /// <summary>
        /// Same selection as positionOfNodeAlongAxis, applied to width, height and depth, with X's
        /// width as the fallback.
        /// </summary>
        internal static double dimensionOfNodeAlongAxis<a>(
          Axis axis,
          OctreeNode<a> node) where a : PointsLib.I3DCoordinate =>
            axis.IsX
              ? node.DimensionsValue.widthValue
              : axis.IsY
              ? node.DimensionsValue.heightValue
              : axis.IsZ
              ? node.DimensionsValue.depthValue
              : node.DimensionsValue.widthValue;

        /// <summary>
        /// Each flag is true when pos is at or above the centre on that axis, so a point exactly on
        /// a centre plane counts as the positive side.
        /// </summary>
        internal static Tuple<bool, bool, bool> booleanTripleFromPosition<a, b>(
          a pos,
          OctreeNode<b> node) where a : I3DCoordinate where b : I3DCoordinate =>
            new Tuple<bool, bool, bool>(pos.X >= node.PositionValue.X, pos.Y >= node.PositionValue.Y, pos.Z >= node.PositionValue.Z);

        /// <summary>
        /// The slot index is x&lt;&lt;2 | y&lt;&lt;1 | z, each bit set when pos is at or above
        /// oNode's centre. For example, x and z above with y below gives 0b101 = 5. oNode supplies
        /// the centre and tNode the slots, and the option read there, possibly None, goes to func.
        /// </summary>
        internal static d applyToSubnode<a, b, c, d>(
          a pos,
          OctreeNode<b> oNode,
          TreeNode<c> tNode,
          FSharpFunc<FSharpOption<OctreeNode<c>>, d> func) where a : I3DCoordinate where b : I3DCoordinate where c : I3DCoordinate =>
            func.Invoke(tNode.childSlots[(Convert.ToInt32(pos.X >= oNode.PositionValue.X) << 2) | (Convert.ToInt32(pos.Y >= oNode.PositionValue.Y) << 1) | Convert.ToInt32(pos.Z >= oNode.PositionValue.Z)]);

        /// <summary>
        /// Writes into the same octant slot that applyToSubnode reads, replacing whatever was
        /// there.
        /// </summary>
        internal static void setSubnode<a, b, c>(
          a pos,
          OctreeNode<b> oNode,
          TreeNode<c> tNode,
          FSharpOption<OctreeNode<c>> value) where a : I3DCoordinate where b : I3DCoordinate where c : I3DCoordinate =>
            tNode.childSlots[(Convert.ToInt32(pos.X >= oNode.PositionValue.X) << 2) | (Convert.ToInt32(pos.Y >= oNode.PositionValue.Y) << 1) | Convert.ToInt32(pos.Z >= oNode.PositionValue.Z)] = value;

        /// <summary>
        /// Any variant other than Leaf is cast to Tree, so an unexpected variant makes the cast
        /// throw.
        /// </summary>
        internal static b applyToLeafOrTree<a, b>(
          FSharpFunc<LeafNode<a>, b> leafFunc,
          FSharpFunc<TreeNode<a>, b> treeFunc,
          OctreeNode<a> node) where a : I3DCoordinate {
            var nodeType = node.NodeTypeValue;
            if (nodeType is NodeType<a>.Leaf leaf)
                return leafFunc.Invoke(leaf.item);
            else {
                var tr = (NodeType<a>.Tree) nodeType;
                return treeFunc.Invoke(tr.item);
            }
        }

        /// <summary>
        /// Depth-first walk that prunes every subtree whose root fails func; only leaves are
        /// returned, never tree nodes, even matching ones.
        /// </summary>
        internal static IEnumerable<OctreeNode<a>> filterSubnodes<a>(
          FSharpFunc<OctreeNode<a>, bool> func,
          OctreeNode<a> node
        ) where a : I3DCoordinate {

            FSharpList<OctreeNode<a>> recursivefilterSubnodes(
              FSharpFunc<OctreeNode<a>, bool> func_,
              FSharpList<OctreeNode<a>> results_,
              OctreeNode<a> node_) {

                if(func_.Invoke(node_)) {
                    var nodeType = node_.NodeTypeValue;
                    if(nodeType is NodeType<a>.Leaf) {
                        // Prepending makes the result come out in reverse visiting order.
                        return FSharpList<OctreeNode<a>>.Cons(node_, results_);
                    }
                    else {
                        var tr = (NodeType<a>.Tree) nodeType;

                        // Choose with the identity function drops empty slots; the fold threads
                        // the accumulated list through the present children in slot order 0 to 7.
                        return ArrayModule.Fold(
                            FSharpFunc<FSharpList<OctreeNode<a>>, FSharpFunc<OctreeNode<a>, FSharpList<OctreeNode<a>>>>.FromConverter(
                                res__ => FSharpFunc<OctreeNode<a>, FSharpList<OctreeNode<a>>>.FromConverter(
                                    chld_ => recursivefilterSubnodes(func_, res__, chld_))),
                            results_,
                            ArrayModule.Choose(
                                FSharpFunc<FSharpOption<OctreeNode<a>>, FSharpOption<OctreeNode<a>>>.FromConverter(x => x),
                                tr.item.childSlots));
                    }
                } else {
                    return results_;
                }
            }

            return recursivefilterSubnodes(func, FSharpList<OctreeNode<a>>.Empty, node);
        }

        /// <summary>
        /// Descends by octant and returns the deepest existing node on pos's path: a leaf, or a
        /// tree whose slot for pos is empty. The result is None when pos lies outside the root or
        /// on its faces, because the bounds test is strict.
        /// </summary>
        internal static FSharpOption<OctreeNode<b>> findNodeContaining<a, b>(
          a pos,
          OctreeNode<b> tree) where a : I3DCoordinate where b : I3DCoordinate
        {
            OctreeNode<b> internalFindNodeContaining(I3DCoordinate pos_, OctreeNode<b> oNode) =>
                applyToLeafOrTree(
                    FSharpFunc<LeafNode<b>, OctreeNode<b>>.FromConverter(lNode => oNode),
                    FSharpFunc<TreeNode<b>, OctreeNode<b>>.FromConverter(
                        tNode => applyToSubnode(pos_, oNode, tNode,
                            FSharpFunc<FSharpOption<OctreeNode<b>>, OctreeNode<b>>.FromConverter(
                                subnode => subnode == null ? oNode : internalFindNodeContaining(pos_, subnode.Value)))),
                    oNode);

            return pos.X > tree.MinX && pos.X < tree.MaxX && pos.Y > tree.MinY && pos.Y < tree.MaxY && pos.Z > tree.MinZ && pos.Z < tree.MaxZ
                ? FSharpOption<OctreeNode<b>>.Some(internalFindNodeContaining(pos, tree))
                : null;
        }

        /// <summary>
        /// Child centre on the axis: parent centre minus or plus a quarter of the parent's
        /// dimension, e.g. centre 0 and width 8 give -2 or 2.
        /// </summary>
        internal static double splitAlongAxis<a>(
          bool axisPositive,
          Axis axis,
          OctreeNode<a> node) where a : I3DCoordinate =>

            !axisPositive ? (axis.IsX ? node.PositionValue.X : axis.IsY ? node.PositionValue.Y : axis.IsZ ? node.PositionValue.Z : node.PositionValue.X) - (axis.IsX ? node.DimensionsValue.widthValue : axis.IsY ? node.DimensionsValue.heightValue : axis.IsZ ? node.DimensionsValue.depthValue : node.DimensionsValue.widthValue) / 4.0 :
            (axis.IsX ? node.PositionValue.X : axis.IsY ? node.PositionValue.Y : axis.IsZ ? node.PositionValue.Z : node.PositionValue.X) + (axis.IsX ? node.DimensionsValue.widthValue : axis.IsY ? node.DimensionsValue.heightValue : axis.IsZ ? node.DimensionsValue.depthValue : node.DimensionsValue.widthValue) / 4.0;

        /// <summary>
        /// Builds the half-size child in the octant chosen by the flags, with its parent link set
        /// but not stored in node's slots. It is an empty tree while any halved side still exceeds
        /// scale, otherwise an empty leaf; e.g. width 4 with scale 2 gives width 2, not above 2, so
        /// a leaf.
        /// </summary>
        internal static OctreeNode<a> generateSplitNode<a>(
          bool xaxis,
          bool yaxis,
          bool zaxis,
          double scale,
          OctreeNode<a> node) where a : I3DCoordinate
        {
            var cx = node.PositionValue.X;
            var quarterWidth = node.DimensionsValue.widthValue / 4.0;
            var childX = xaxis ? cx + quarterWidth : cx - quarterWidth;
            var cy = node.PositionValue.Y;
            var quarterHeight = node.DimensionsValue.heightValue / 4.0;
            var childY = yaxis ? cy + quarterHeight : cy - quarterHeight;
            var cz = node.PositionValue.Z;
            var quarterDepth = node.DimensionsValue.depthValue / 4.0;
            PointsLib.I3DCoordinate coordinate3D = CoordinateFactory3D.createCartesian(childX, childY, zaxis ? cz + quarterDepth : cz - quarterDepth);
            Size newSize = new Size(node.DimensionsValue.widthValue / 2.0, node.DimensionsValue.heightValue / 2.0, node.DimensionsValue.depthValue / 2.0);
            return new OctreeNode<a>(coordinate3D, newSize, FSharpOption<OctreeNode<a>>.Some(node), newSize.widthValue > scale || newSize.heightValue > scale || newSize.depthValue > scale ? NodeType<a>.NewTree(new TreeNode<a>(Enumerable.Range(0, 8).Select(i => FSharpOption<OctreeNode<a>>.None).ToArray())) : NodeType<a>.NewLeaf(new LeafNode<a>(FSharpList<a>.Empty)), null);
        }

        /// <summary>
        /// Same geometry as generateSplitNode, but always a leaf holding elements, and likewise not
        /// stored in node's slots.
        /// </summary>
        internal static OctreeNode<a> generateLeafNode<a>(
          bool xaxis,
          bool yaxis,
          bool zaxis,
          FSharpList<a> elements,
          OctreeNode<a> node) where a : I3DCoordinate
        {
            var cx = node.PositionValue.X;
            var quarterWidth = node.DimensionsValue.widthValue / 4.0;
            var childX = xaxis ? cx + quarterWidth : cx - quarterWidth;
            var cy = node.PositionValue.Y;
            var quarterHeight = node.DimensionsValue.heightValue / 4.0;
            var childY = yaxis ? cy + quarterHeight : cy - quarterHeight;
            var cz = node.PositionValue.Z;
            var quarterDepth = node.DimensionsValue.depthValue / 4.0;
            PointsLib.I3DCoordinate coordinate3D = CoordinateFactory3D.createCartesian(childX, childY, zaxis ? cz + quarterDepth : cz - quarterDepth);
            return new OctreeNode<a>(coordinate3D, new Size(node.DimensionsValue.widthValue / 2.0, node.DimensionsValue.heightValue / 2.0, node.DimensionsValue.depthValue / 2.0), FSharpOption<OctreeNode<a>>.Some(node), NodeType<a>.NewLeaf(new LeafNode<a>(elements)), null);
        }

        /// <summary>
        /// A leaf yields its list directly; a tree is delegated to ContainedPointsOfTree.
        /// </summary>
        internal static IEnumerable<a> containedPoints<a>(
          OctreeNode<a> oNode) where a : I3DCoordinate
        {
            var nodeType = oNode.NodeTypeValue;
            if(nodeType is NodeType<a>.Leaf leaf)
                return leaf.item.elementList;
            NodeType<a>.Tree tree = (NodeType<a>.Tree) nodeType;
            return ContainedPointsOfTree(tree.item);
        }

        /// <summary>
        /// Only tree nodes are searched further; a leaf is its own answer.
        /// </summary>
        internal static OctreeNode<c> FindContainingLeafNode<c>(I3DCoordinate pos, OctreeNode<c> oNode) where c : I3DCoordinate =>
            oNode.NodeTypeValue is NodeType<c>.Tree tree
                ? FindContainingInTree(pos, oNode, tree.item)
                : oNode;

        /// <summary>
        /// Depth-bounded insert. Each pass finds the node to fill; a leaf gets the element
        /// prepended, and a tree gets a new child in the element's octant, repeating from that
        /// child until a leaf is made. E.g. root width 8 and scale 1 create children of width 4 and
        /// 2 as trees and width 1 as a leaf.
        /// </summary>
        internal static void insertElement<a>(a element, double scale, OctreeNode<a> tree) where a : I3DCoordinate
        {
            // root keeps the original node for the bounds test while tree moves down to each newly
            // created child.
            var root = tree;
            while (true)
            {
                // Strict comparisons reject points on the root's faces as well as outside them.
                FSharpOption<OctreeNode<a>> containing =
                    element.X > root.MinX && element.X < root.MaxX && element.Y > root.MinY && element.Y < root.MaxY && element.Z > root.MinZ && element.Z < root.MaxZ
                        ? FSharpOption<OctreeNode<a>>.Some(FindContainingLeafNode(element, tree))
                        : null;
                if (containing == null)
                    throw new Exception("Outside bounds of root");

                var oNode = containing.Value;

                NodeType<a> nodeType = oNode.NodeTypeValue;

                if (nodeType is NodeType<a>.Leaf nLeaf)
                {
                    var lNode = nLeaf.item;
                    // Newest elements sit at the head of the list.
                    lNode.Elements = FSharpList<a>.Cons(element, lNode.elementList);
                    return;
                }

                var tNode = ((NodeType<a>.Tree) nodeType).item;

                var xPositive = element.X >= oNode.PositionValue.X;
                var yPositive = element.Y >= oNode.PositionValue.Y;
                var zPositive = element.Z >= oNode.PositionValue.Z;

                var cx = oNode.PositionValue.X;
                var quarterWidth = oNode.DimensionsValue.widthValue / 4.0;
                var childX = xPositive ? cx + quarterWidth : cx - quarterWidth;
                var cy = oNode.PositionValue.Y;
                var quarterHeight = oNode.DimensionsValue.heightValue / 4.0;
                var childY = yPositive ? cy + quarterHeight : cy - quarterHeight;
                var cz = oNode.PositionValue.Z;
                var quarterDepth = oNode.DimensionsValue.depthValue / 4.0;
                var childZ = zPositive ? cz + quarterDepth : cz - quarterDepth;

                PointsLib.I3DCoordinate coordinate3D = new Point3D(new Vector3d(childX, childY, childZ));
                var newSize = new Size(oNode.DimensionsValue.widthValue / 2.0, oNode.DimensionsValue.heightValue / 2.0, oNode.DimensionsValue.depthValue / 2.0);

                // Same size rule as generateSplitNode: a tree while any halved side exceeds scale,
                // otherwise an empty leaf.
                var sNode = new OctreeNode<a>(coordinate3D, newSize, FSharpOption<OctreeNode<a>>.Some(oNode),
                    newSize.widthValue > scale || newSize.heightValue > scale || newSize.depthValue > scale
                        ? NodeType<a>.NewTree(new TreeNode<a>(Enumerable.Range(0, 8).Select(i => FSharpOption<OctreeNode<a>>.None).ToArray()))
                        : NodeType<a>.NewLeaf(new LeafNode<a>(FSharpList<a>.Empty)),
                    null);

                var childSlots = tNode.childSlots;
                {
                    var xisPositive = element.X >= oNode.PositionValue.X;
                    var yisPositive = element.Y >= oNode.PositionValue.Y;
                    var zisPositive = element.Z >= oNode.PositionValue.Z;

                    var xBit = Convert.ToInt32(xisPositive) << 2;
                    var yBit = Convert.ToInt32(yisPositive) << 1;
                    var zBit = Convert.ToInt32(zisPositive);
                    var index = xBit | yBit | zBit;
                    // The new child replaces whatever the slot held.
                    childSlots[index] = FSharpOption<OctreeNode<a>>.Some(sNode);
                }

                var sNodeType = sNode.NodeTypeValue;

                if (sNodeType is NodeType<a>.Leaf sLeaf)
                {
                    var lNode = sLeaf.item;
                    lNode.Elements = FSharpList<a>.Cons(element, lNode.elementList);
                    return;
                }

                // The next pass searches from the new tree child rather than from the root.
                tree = sNode;
            }
        }

        internal static OctreeNode<c> FindInsertLeafNode<c>(I3DCoordinate pos, OctreeNode<c> oNode) where c : I3DCoordinate =>
            oNode.NodeTypeValue is NodeType<c>.Tree tree
                ? FindInsertInTree(pos, oNode, tree.item)
                : oNode;

        /// <summary>
        /// matchValue must be parentNode's Tree variant, or the cast throws. Builds a half-size
        /// leaf holding only element, centred in element's octant, and stores it in that octant's
        /// slot, replacing any previous child.
        /// </summary>
        internal static void InsertIntoEmptySubnode<a>(a element, OctreeNode<a> parentNode, NodeType<a> matchValue, Microsoft.FSharp.Core.Unit unitVar) where a : I3DCoordinate
        {
            var tNode = ((NodeType<a>.Tree) matchValue).item;

            var xisPositive = element.X >= parentNode.PositionValue.X;
            var yisPositive = element.Y >= parentNode.PositionValue.Y;
            var zisPositive = element.Z >= parentNode.PositionValue.Z;

            var newLeaf = FSharpList<a>.Cons(element, FSharpList<a>.Empty);

            var parentNodeX = parentNode.PositionValue.X;
            var quarterWidth = parentNode.DimensionsValue.widthValue / 4.0;
            var childX = xisPositive ? parentNodeX + quarterWidth : parentNodeX - quarterWidth;
            var parentNodeY = parentNode.PositionValue.Y;
            var quarterHeight = parentNode.DimensionsValue.heightValue / 4.0;
            var childY = yisPositive ? parentNodeY + quarterHeight : parentNodeY - quarterHeight;
            var parentNodeZ = parentNode.PositionValue.Z;
            var quarterDepth = parentNode.DimensionsValue.depthValue / 4.0;
            var childZ = zisPositive ? parentNodeZ + quarterDepth : parentNodeZ - quarterDepth;

            PointsLib.I3DCoordinate coordinate3D = new Point3D(new Vector3d(childX, childY, childZ));
            var newSize = new Size(parentNode.DimensionsValue.widthValue / 2.0, parentNode.DimensionsValue.heightValue / 2.0, parentNode.DimensionsValue.depthValue / 2.0);

            var generatedChildNode = new OctreeNode<a>(coordinate3D, newSize, FSharpOption<OctreeNode<a>>.Some(parentNode),
                NodeType<a>.NewLeaf(new LeafNode<a>(newLeaf)), null);

            FSharpOption<OctreeNode<a>> childSlot = FSharpOption<OctreeNode<a>>.Some(generatedChildNode);

            var childSlots = tNode.childSlots;
            {
                var xisPositive_1 = element.X >= parentNode.PositionValue.X;
                var yisPositive_1 = element.Y >= parentNode.PositionValue.Y;
                var zisPositive_1 = element.Z >= parentNode.PositionValue.Z;

                var xBit = Convert.ToInt32(xisPositive_1) << 2;
                var yBit = Convert.ToInt32(yisPositive_1) << 1;
                var zBit = Convert.ToInt32(zisPositive_1);
                var index = xBit | yBit | zBit;
                childSlots[index] = childSlot;
            }
        }

        /// <summary>
        /// The leaf-capacity insert. A leaf takes the element while it holds leafCapacity or fewer
        /// elements, so it can reach leafCapacity+1. A fuller leaf, unless all its points equal the
        /// element, turns into an empty tree and its points are re-inserted through it.
        /// </summary>
        internal static void insertElementAlt<a>(a element, int leafCapacity, OctreeNode<a> oNode) where a : I3DCoordinate
        {
            // Strict bounds, so points on oNode's faces are rejected with the exception below.
            var target =
                element.X > oNode.MinX && element.X < oNode.MaxX && element.Y > oNode.MinY && element.Y < oNode.MaxY && element.Z > oNode.MinZ && element.Z < oNode.MaxZ
                    ? FSharpOption<OctreeNode<a>>.Some(FindInsertLeafNode(element, oNode))
                    : null;
            if (target == null)
                throw new Exception("Cannot insert element which is outside the bounds of root");

            var parentNode = target.Value;

            NodeType<a> nodeType = parentNode.NodeTypeValue;

            switch (nodeType)
            {
                case NodeType<a>.Leaf nLeaf:
                {
                    // A leaf whose points all equal element takes it whatever its size, since
                    // splitting would send every copy into one child and recurse endlessly; an
                    // empty list also passes this test.
                    var lNode = nLeaf.item;

                    // The comparison is <=, so a leaf with exactly leafCapacity elements still
                    // accepts one more.
                    if (lNode.elementList.Length <= leafCapacity || lNode.elementList.All(p => p.X == element.X && p.Y == element.Y && p.Z == element.Z))
                    {
                        lNode.Elements = FSharpList<a>.Cons(element, lNode.elementList);
                        return;
                    }

                    // The old points are kept before the node's variant is replaced.
                    FSharpList<a> remaining = lNode.elementList;
                    // The node becomes an empty tree in place, keeping its centre, size and
                    // parent, so links to it from its parent stay valid.
                    parentNode.NodeType =
                        NodeType<a>.NewTree(new TreeNode<a>(
                            Enumerable.Range(0, 8).Select(i => FSharpOption<OctreeNode<a>>.None).ToArray()));

                    // Points on a centre plane fail the strict bounds test of a child, so they go in
                    // from the root.
                    var root = RootOf(parentNode);
                    // TailOrNull is null only for the empty list, so the loop visits every old
                    // point, head first.
                    FSharpList<a> remaining_list = remaining;
                    a moving;
                    var tail = remaining_list.TailOrNull;

                    while (tail != null)
                    {
                        moving = remaining_list.HeadOrDefault;
                        // Re-insertion may split new children again if the points still crowd into
                        // one octant.
                        insertElementAlt(moving, leafCapacity, root);

                        remaining_list = tail;
                        tail = remaining_list.TailOrNull;
                    }

                    // The triggering element is inserted after all the old points.
                    insertElementAlt(element, leafCapacity, root);
                    break;
                }

                // A tree target gets a new single-element leaf in element's octant.
                default:
                {
                    InsertIntoEmptySubnode(element, parentNode, nodeType, null);
                    break;
                }
            }
        }

        /// <summary>
        /// Follows parent links until a node without a parent.
        /// </summary>
        private static OctreeNode<a> RootOf<a>(OctreeNode<a> node) where a : I3DCoordinate
        {
            while (node.ParentValue != null)
                node = node.ParentValue.Value;
            return node;
        }

        /// <summary>
        /// Climbs from oNode until a node holds more than n points and returns that node's points,
        /// or the root's points if none does. E.g. n = 3 with 2 points in the leaf and 10 in its
        /// parent returns the parent's 10.
        /// </summary>
        internal static IEnumerable<a> searchUpwardForN<a>(
          int n,
          OctreeNode<a> oNode) where a : I3DCoordinate
        {
            while (true)
            {
                var containedPoints = Octree.containedPoints(oNode);
                // Truncating to n + 1 counts at most n + 1 points instead of enumerating the whole
                // subtree.
                if (SeqModule.Length(SeqModule.Truncate(n + 1, containedPoints)) > n) return containedPoints;
                FSharpOption<OctreeNode<a>> parent = oNode.ParentValue;
                if (parent != null)
                {
                    oNode = parent.Value;
                }
                else
                    break;
            }

            return Octree.containedPoints(oNode);
        }

        /// <summary>
        /// For a leaf, returns points whose squared distance is below range squared. For a tree,
        /// returns every point in leaves whose box overlaps the cube of half-side range around
        /// element. Those are not distance-checked, so they can lie farther than range.
        /// </summary>
        internal static IEnumerable<b> containedPointsWithinRange<a, b>(
          a element,
          double range,
          OctreeNode<b> oNode) where a : I3DCoordinate where b : I3DCoordinate
        {
            bool overlapsNode(double minX, double maxX, double minY, double maxY, double minZ, double maxZ, OctreeNode<b> node) =>
                node.MinX < maxX && node.MaxX > minX && node.MinY < maxY && node.MaxY > minY && node.MinZ < maxZ &&
                node.MaxZ > minZ;

            return Octree.applyToLeafOrTree(
                FSharpFunc<LeafNode<b>, IEnumerable<b>>.FromConverter(
                    lNode => lNode.elementList.Where(
                        pn => CoordinateExtensionsFSharp.SqDistanceToPoint(element, pn) < range * range)),
                FSharpFunc<TreeNode<b>, IEnumerable<b>>.FromConverter(
                    tNode => Octree.filterSubnodes(
                                FSharpFunc<OctreeNode<b>, bool>.FromConverter(node_ =>
                                    overlapsNode(element.X - range, element.X + range, element.Y - range, element.Y + range, element.Z - range, element.Z + range, node_)),
                                oNode)
                            .SelectMany(x => Octree.containedPoints(x))),
                oNode);
        }

        /// <summary>
        /// widthFraction = (k / 15)^0.3333 / 2, e.g. k = 15 gives 0.5, so a containing node of
        /// width 4 gives radius 2; k = 120 gives about 1.0. Falls back to maxRange when element is
        /// outside the tree. k becomes a double through a runtime explicit conversion.
        /// </summary>
        internal static double calculateSearchRadius<a, b, c>(
          a element,
          b k,
          double maxRange,
          OctreeNode<c> tree) where a : I3DCoordinate where c : I3DCoordinate
        {
            var widthFraction = Math.Pow(LanguagePrimitives.ExplicitDynamic<b, double>(k) / 15.0, 0.3333) / 2.0;

            {
                var containing = Octree.findNodeContaining(element, tree);
                return containing == null ? maxRange : containing.Value.DimensionsValue.widthValue * widthFraction;
            }
        }

        /// <summary>
        /// Same radius as calculateSearchRadius, but the caller supplies the conversion of k to
        /// double.
        /// </summary>
        internal static double CalculateSearchRadiusConverted<a, b, c>(
          FSharpFunc<b, double> op_Explicit,
          a element,
          b k,
          double maxRange,
          OctreeNode<c> tree) where a : I3DCoordinate where c : I3DCoordinate
        {
            var widthFraction = Math.Pow(op_Explicit.Invoke(k) / 15.0, 0.3333) / 2.0;

            {
                var containing = Octree.findNodeContaining(element, tree);
                return containing == null ? maxRange : containing.Value.DimensionsValue.widthValue * widthFraction;
            }
        }

        /// <summary>
        /// Overlap tests are strict, so a node that only touches the box on a face does not match.
        /// </summary>
        internal static FSharpFunc<OctreeNode<c>, bool> CreateBoundsFilter<c>(
          double minX,
          double maxX,
          double minY,
          double maxY,
          double minZ,
          double maxZ) where c : I3DCoordinate =>
            FSharpFunc<OctreeNode<c>, bool>.FromConverter(
                node => node.MinX < maxX && node.MaxX > minX && node.MinY < maxY && node.MaxY > minY && (node.MinZ < maxZ && node.MaxZ > minZ));

        /// <summary>
        /// Folds CollectMatchingNodes over the present children, forming a mutual recursion that
        /// walks like filterSubnodes.
        /// </summary>
        internal static FSharpList<OctreeNode<b>> CollectMatchingSubnodes<b>(
          FSharpFunc<OctreeNode<b>, bool> func,
          FSharpList<OctreeNode<b>> results,
          TreeNode<b> tNode) where b : I3DCoordinate =>
          ArrayModule.Fold(
              FSharpFunc<FSharpList<OctreeNode<b>>, FSharpFunc<OctreeNode<b>, FSharpList<OctreeNode<b>>>>.FromConverter(
                  res => FSharpFunc<OctreeNode<b>, FSharpList<OctreeNode<b>>>.FromConverter(
                      chld => Octree.CollectMatchingNodes(func, res, chld))),
              results,
              ArrayModule.Choose(FSharpFunc<FSharpOption<OctreeNode<b>>, FSharpOption<OctreeNode<b>>>.FromConverter(x => x), tNode.childSlots));

        /// <summary>
        /// A failing node prunes its subtree; a passing leaf is prepended, so results come out in
        /// reverse visiting order.
        /// </summary>
        internal static FSharpList<OctreeNode<b>> CollectMatchingNodes<b>(
          FSharpFunc<OctreeNode<b>, bool> func,
          FSharpList<OctreeNode<b>> results,
          OctreeNode<b> node) where b : I3DCoordinate
        {
            if(!func.Invoke(node))
                return results;

            var nodeType = node.NodeTypeValue;
            if(nodeType is NodeType<b>.Tree tree)
                return Octree.CollectMatchingSubnodes(func, results, tree.item);

            return FSharpList<OctreeNode<b>>.Cons(node, results);
        }

        /// <summary>
        /// Returns all points of leaves under tree whose boxes overlap the cube of half-side range
        /// around element, with no distance filter.
        /// </summary>
        internal static IEnumerable<b> ContainedPointsInRange<a, b>(
          a element,
          OctreeNode<b> tree,
          double range,
          TreeNode<b> tNode) where a : I3DCoordinate where b : I3DCoordinate => Octree.CollectMatchingNodes(
            CreateBoundsFilter<b>(element.X - range, element.X + range, element.Y - range, element.Y + range, element.Z - range, element.Z + range),
            FSharpList<OctreeNode<b>>.Empty,
            tree)
            .SelectMany(
                x => Octree.containedPoints(x));

        /// <summary>
        /// Widens the search around element until at least k candidates are found or the range
        /// reaches maxRange; the candidates may include points beyond the range.
        /// </summary>
        internal static IEnumerable<b> recursiveFindKNearestNeighboursWithinRange<a, b>(
          a element,
          int k,
          double range,
          double maxRange,
          OctreeNode<b> tree) where a : I3DCoordinate where b : I3DCoordinate
        {
            IEnumerable<b> points;
            while (true)
            {
                // The range can grow past maxRange, but a search never uses more than maxRange.
                var searchRange = Math.Min(range, maxRange);
                var nodeType = tree.NodeTypeValue;
                if (nodeType is NodeType<b>.Leaf leaf)
                    points = LeafPointsWithinRange(element, searchRange, leaf.item);
                else
                    points = ContainedPointsInRange(element, tree, searchRange, ((NodeType<b>.Tree) nodeType).item);

                // Truncating to k stops counting once k candidates are seen.
                int length = SeqModule.Length(SeqModule.Truncate(k, points));
                // Once range is at least maxRange, the pass just done used maxRange, so the loop
                // ends.
                if(length < k && range < maxRange)
                {
                    // The growth factor is (k / found)^0.3333, with found treated as 1 when zero;
                    // e.g. k = 8 with 1 found gives about 2, so the range doubles. k = 1 always
                    // doubles. Since found is below k, the factor exceeds 1.
                    var growth = k == 1 ? 2.0 : Math.Pow(k / Math.Max((double) length, 1.0), 0.3333);
                    range = searchRange * growth;
                }
                else
                {
                    break;
                }
            }

            return points;
        }

        /// <summary>
        /// Starts from the same radius estimate as calculateSearchRadius, widens it, then keeps the
        /// k candidates closest to element. Fewer than k are returned when fewer lie within
        /// maxRange.
        /// </summary>
        internal static IEnumerable<b> findKNearestNeighboursWithinRange<a, b>(
          a element,
          int k,
          double maxRange,
          OctreeNode<b> tree) where a : I3DCoordinate where b : I3DCoordinate
        {
            double range;
            {
                var widthFraction = Math.Pow(k / 15.0, 0.3333) / 2.0;

                {
                    var containing = findNodeContaining(element, tree);
                    range = containing == null ? maxRange : containing.Value.DimensionsValue.widthValue * widthFraction;
                }
            }

            return SeqModule.Truncate(k,
                SeqModule.SortBy(
                    FSharpFunc<b, double>.FromConverter(pt2 => CoordinateExtensionsFSharp.SqDistanceToPoint(element, pt2)),
                    SeqModule.Filter(
                        FSharpFunc<b, bool>.FromConverter(pn => CoordinateExtensionsFSharp.SqDistanceToPoint(element, pn) < maxRange * maxRange),
                        recursiveFindKNearestNeighboursWithinRange(element, k, range, maxRange, tree))));
        }

        /// <summary>
        /// Builds a cube root with no parent, centred on the point set's bounding-box midpoint, and
        /// inserts every point with leaf capacity 15.
        /// </summary>
        internal static OctreeNode<b> createOctree<a, b>(
          a scale,
          PointsLib.I3DPointSet<b> pointSet) where b : I3DCoordinate
        {
            double side;
            {
                // Each extent is padded by 0.1 so the extreme points do not fall on the root's
                // faces, which the strict bounds test in insertElementAlt would reject.
                var extents = FSharpList<double>.Cons(pointSet.MaxX - pointSet.MinX + 0.1,
                    FSharpList<double>.Cons(pointSet.MaxY - pointSet.MinY + 0.1,
                        FSharpList<double>.Cons(pointSet.MaxZ - pointSet.MinZ + 0.1, FSharpList<double>.Empty)));

                // Manual maximum over the three padded extents; the largest becomes the side
                // length on all three axes.
                var largest = extents.HeadOrDefault;
                var tail = extents.TailOrNull;

                while(!tail.IsEmpty) {
                    var next = tail.HeadOrDefault;
                    if(next > largest)
                        largest = next;
                    tail = tail.TailOrNull;
                }
                side = largest;
            }

            // The root starts as a tree with eight empty slots, so the first insert goes through
            // InsertIntoEmptySubnode.
            OctreeNode<b> root = new OctreeNode<b>(CoordinateFactory3D.createCartesian(
                (pointSet.MaxX + pointSet.MinX) / 2.0, (pointSet.MaxY + pointSet.MinY) / 2.0,
                (pointSet.MaxZ + pointSet.MinZ) / 2.0), new Size(side, side, side), null, NodeType<b>.NewTree(new TreeNode<b>(Enumerable.Range(0, 8).Select(i => FSharpOption<OctreeNode<b>>.None).ToArray())), null);

            FSharpFunc<b, Microsoft.FSharp.Core.Unit> insertPoint = FSharpFunc<b, Microsoft.FSharp.Core.Unit>.FromConverter(
              pt =>
              {
                  // With capacity 15, a leaf holds up to 16 points before its next insert splits
                  // it.
                  Octree.insertElementAlt(pt, 15, root);
                  // null is the F# unit value returned to satisfy the function type.
                  return null;
              });

            IEnumerable<b> points = pointSet;
            foreach (var point in points)
                insertPoint.Invoke(point);

            return root;
        }
    }
}
