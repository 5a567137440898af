/*
 * Holds the node types of a point octree and the public Octree class, which builds a tree from a
 * point set and answers range queries over it. NodeType is a two-case union. Its Leaf case wraps a
 * LeafNode, which is an F# list of points. Its Tree case wraps a TreeNode, which is an array of
 * optional child OctreeNodes. BuildOctree sizes one cube around all the points, starts a root
 * whose case is an empty Tree, and passes every point to the insertion function in
 * Builders.OctreeHelpers. FindAllNeighboursWithin branches on the root's case and hands the search
 * to those helpers.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;
using MathsLib;

namespace PointsLib.DataStructures.FSharpOctree
{
  /// <summary>
  /// Base of the union. The code picks a case by testing the concrete subclass (is Leaf, is Tree),
  /// not through virtual methods. Adding a case therefore means updating Tag, both Equals overloads
  /// and GetHashCode together.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
  abstract class NodeType<a>: IEquatable<NodeType<a>>, IStructuralEquatable
    where a: I3DCoordinate
  {
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NodeType<>))]
    [DebuggerNonUserCode]
    internal NodeType() { }
    /// <summary>
    /// Factory for the Leaf case. The number in its CompilationMapping is the tag that Tag reports
    /// for this case.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
    internal static NodeType<a> NewLeaf(LeafNode<a> item) { return new NodeType<a>.Leaf(item); }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    internal bool IsLeaf { [DebuggerNonUserCode] get { return this is NodeType<a>.Leaf; } }
    /// <summary>
    /// Factory for the Tree case, tagged 1. Callers such as BuildOctree build their roots through
    /// this.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    internal static NodeType<a> NewTree(TreeNode<a> item) { return new NodeType<a>.Tree(item); }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool IsTree { [DebuggerNonUserCode] get { return this is NodeType<a>.Tree; } }
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int Tag { [DebuggerNonUserCode] get { return this is NodeType<a>.Tree ? 1 : 0; } }
    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NodeType<a>, string>>(new PrintfFormat<FSharpFunc<NodeType<a>, string>, Unit, string, string, string>("%+0.8A")).Invoke(this); }
    public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NodeType<a>, string>>(new PrintfFormat<FSharpFunc<NodeType<a>, string>, Unit, string, string, NodeType<a>>("%+A")).Invoke(this); }
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int hash = 0;
        // The tag is mixed into the payload hash, so a Leaf and a Tree whose payloads hash alike
        // still hash differently.
        int tag = this.Tag;
        switch (tag)
        {
          case 0:
            LeafNode<a> leafNode = ((NodeType<a>.Leaf)this).item;
            hash = 0;
            // For a Leaf the tag is 0, so the added term (0 << 6) + (0 >> 2) is 0. The result is
            // -1640531527 plus the LeafNode hash.
            return -1640531527 + (leafNode.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          case 1:
            TreeNode<a> treeNode = ((NodeType<a>.Tree)this).item;
            hash = 1;
            // For a Tree the tag is 1, so the added term is (1 << 6) + (1 >> 2) = 64 + 0 = 64. The
            // result is -1640531527 + TreeNode hash + 64.
            return -1640531527 + (treeNode.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        }
      }
      return 0;
    }
    public sealed override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }
    /// <summary>
    /// A node of one case never equals a node of the other case. For two nodes of the same case,
    /// the payloads are compared with the supplied comparer, so custom equality reaches the points
    /// inside leaf lists.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        NodeType<a> nodeType = obj as NodeType<a>;
        if (nodeType != null)
        {
          int thisTag = this is NodeType<a>.Tree ? 1 : 0;
          int objTag = nodeType is NodeType<a>.Tree ? 1 : 0;
          // Checking the tags first ensures the casts below hit the right subclass and cannot
          // throw.
          if (thisTag == objTag)
          {
            if (this is NodeType<a>.Leaf)
            {
              NodeType<a>.Leaf thisLeaf = (NodeType<a>.Leaf)this;
              NodeType<a>.Leaf objLeaf = (NodeType<a>.Leaf)nodeType;
              LeafNode<a> thisLeafNode = thisLeaf.item;
              LeafNode<a> objLeafNode = objLeaf.item;
              return thisLeafNode.Equals(objLeafNode, comp);
            }
            NodeType<a>.Tree thisTree = (NodeType<a>.Tree)this;
            NodeType<a>.Tree objTree = (NodeType<a>.Tree)nodeType;
            TreeNode<a> thisTreeNode = thisTree.item;
            TreeNode<a> objTreeNode = objTree.item;
            return thisTreeNode.Equals(objTreeNode, comp);
          }
        }
        return false;
      }
      return obj == null;
    }
    /// <summary>
    /// Same case logic as the comparer overload. Here the payloads' own typed Equals is used, which
    /// applies the default generic equality instead of a caller's comparer.
    /// </summary>
    public bool Equals(NodeType<a> obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int thisTag = this is NodeType<a>.Tree ? 1 : 0;
          int objTag = obj is NodeType<a>.Tree ? 1 : 0;
          if (thisTag == objTag)
          {
            if (this is NodeType<a>.Leaf)
            {
              NodeType<a>.Leaf thisLeaf = (NodeType<a>.Leaf)this;
              NodeType<a>.Leaf objLeaf = (NodeType<a>.Leaf)obj;
              return thisLeaf.item.Equals(objLeaf.item);
            }
            NodeType<a>.Tree thisTree = (NodeType<a>.Tree)this;
            NodeType<a>.Tree objTree = (NodeType<a>.Tree)obj;
            return thisTree.item.Equals(objTree.item);
          }
        }
        return false;
      }
      return obj == null;
    }
    /// <summary>
    /// Returns false for null or for any object that is not a NodeType before reaching the typed
    /// overload.
    /// </summary>
    public sealed override bool Equals(object obj) { return obj is NodeType<a> && this.Equals((NodeType<a>)obj); }
    [Serializable]
    [SpecialName]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(NodeType<>.LeafProxy))]
    internal class Leaf: NodeType<a>
    {
      /// <summary>
      /// The payload is readonly, so a case never swaps to another payload. A node's contents
      /// change only through LeafNode's Elements setter or through writes into the TreeNode slot
      /// array.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly LeafNode<a> item;
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NodeType<>))]
      [DebuggerNonUserCode]
      internal Leaf(LeafNode<a> item) { this.item = item; }
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      internal LeafNode<a> Item { [DebuggerNonUserCode] get { return item; } }
    }
    [Serializable]
    [SpecialName]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [DebuggerTypeProxy(typeof(NodeType<>.TreeProxy))]
    internal class Tree: NodeType<a>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly TreeNode<a> item;
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NodeType<>))]
      [DebuggerNonUserCode]
      internal Tree(TreeNode<a> item) { this.item = item; }
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      internal TreeNode<a> Item { [DebuggerNonUserCode] get { return item; } }
    }
    /// <summary>
    /// Debugger type proxy named by Leaf's DebuggerTypeProxy attribute. It shows only the wrapped
    /// LeafNode as Item.
    /// </summary>
    [SpecialName]
    internal class LeafProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal NodeType<a>.Leaf _obj;
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NodeType<>))]
      [DebuggerNonUserCode]
      public LeafProxy(NodeType<a>.Leaf obj) { _obj = obj; }
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public LeafNode<a> Item { [DebuggerNonUserCode] get { return _obj.item; } }
    }
    /// <summary>
    /// Debugger type proxy named by Tree's DebuggerTypeProxy attribute. It shows only the wrapped
    /// TreeNode as Item.
    /// </summary>
    [SpecialName]
    internal class TreeProxy
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal NodeType<a>.Tree _obj;
      [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NodeType<>))]
      [DebuggerNonUserCode]
      public TreeProxy(NodeType<a>.Tree obj) { _obj = obj; }
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public TreeNode<a> Item { [DebuggerNonUserCode] get { return _obj.item; } }
    }
  }
  /// <summary>
  /// Record with a single field: the child slot array of an inner node. Its equality and hashing
  /// run structurally over the array contents.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  sealed class TreeNode<a>: IEquatable<TreeNode<a>>, IStructuralEquatable
    where a: I3DCoordinate
  {
    /// <summary>
    /// BuildOctree creates this array with eight entries, all null, and null is how FSharpOption
    /// represents None. The constructor keeps the caller's array itself, not a copy, so a write to
    /// a slot changes this node in place.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<OctreeNode<a>>[] childSlots;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal FSharpOption<OctreeNode<a>>[] Children { [DebuggerNonUserCode] get { return childSlots; } }
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TreeNode<>))]
    internal TreeNode(FSharpOption<OctreeNode<a>>[] children) { this.childSlots = children; }
    public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TreeNode<a>, string>>(new PrintfFormat<FSharpFunc<TreeNode<a>, string>, Unit, string, string, TreeNode<a>>("%+A")).Invoke(this); }
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int hash = 0;
        // The array is hashed element by element through comp. The hash therefore depends on which
        // slots are filled and on the children in them, not on the array's identity.
        return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, childSlots) + ((hash << 6) + (hash >> 2)));
      }
      return 0;
    }
    public sealed override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }
    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        TreeNode<a> treeNode = obj as TreeNode<a>;
        // Compares the two slot arrays element-wise with the caller's comparer. Two distinct
        // arrays with equal contents count as equal.
        if (treeNode != null) { return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, childSlots, treeNode.childSlots); }
        return false;
      }
      return obj == null;
    }
    public bool Equals(TreeNode<a> obj)
    {
      if (this != null)
      {
        // Uses the default structural equality on the arrays, so same-length arrays with
        // pairwise-equal slots are equal.
        if (obj != null) { return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(childSlots, obj.childSlots); }
        return false;
      }
      return obj == null;
    }
    public sealed override bool Equals(object obj) { return obj is TreeNode<a> && this.Equals((TreeNode<a>)obj); }
  }
  /// <summary>
  /// Record holding the points of a leaf. Besides structural equality, it orders leaves by
  /// comparing their point lists.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  sealed class LeafNode<a>: IEquatable<LeafNode<a>>, IStructuralEquatable, IComparable<LeafNode<a>>, IComparable, IStructuralComparable
    where a: I3DCoordinate
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<a> elementList;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal FSharpList<a> Elements { [DebuggerNonUserCode] get { return elementList; } [DebuggerNonUserCode] set { elementList = value; } }
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LeafNode<>))]
    internal LeafNode(FSharpList<a> elements) { this.elementList = elements; }
    public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LeafNode<a>, string>>(new PrintfFormat<FSharpFunc<LeafNode<a>, string>, Unit, string, string, LeafNode<a>>("%+A")).Invoke(this); }
    public int CompareTo(LeafNode<a> obj)
    {
      // A non-null leaf ranks above null, and two nulls are equal. Otherwise the point lists are
      // compared with the generic comparer.
      if (this != null) { if (obj != null) { return this.elementList.CompareTo(obj.elementList, LanguagePrimitives.GenericComparer); } return 1; }
      if (obj != null) { return -1; }
      return 0;
    }
    /// <summary>
    /// The cast throws InvalidCastException when the argument is not a LeafNode. A null argument
    /// casts to null and so ranks below this leaf.
    /// </summary>
    public int CompareTo(object obj) { return this.CompareTo((LeafNode<a>)obj); }
    public int CompareTo(object obj, IComparer comp)
    {
      LeafNode<a> leafNode = (LeafNode<a>)obj;
      // Same ordering as the typed overload, but the element comparison goes through the caller's
      // comparer.
      if (this != null) { if ((LeafNode<a>)obj != null) { return elementList.CompareTo(leafNode.elementList, comp); } return 1; }
      if ((LeafNode<a>)obj != null) { return -1; }
      return 0;
    }
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int hash = 0;
        // With hash at 0, the added term (0 << 6) + (0 >> 2) is 0, so the hash is -1640531527 plus
        // the list's hash.
        return -1640531527 + (this.elementList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      }
      return 0;
    }
    public sealed override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }
    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        LeafNode<a> leafNode = obj as LeafNode<a>;
        // The point lists are compared with the supplied comparer. A non-LeafNode argument gives
        // false.
        if (leafNode != null) { return this.elementList.Equals(leafNode.elementList, comp); }
        return false;
      }
      return obj == null;
    }
    public bool Equals(LeafNode<a> obj)
    {
      if (this != null)
      {
        // Uses the ER form of F# generic equality, under which NaN equals NaN, so Equals stays
        // reflexive even for points with NaN coordinates.
        if (obj != null) { return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.elementList, obj.elementList); }
        return false;
      }
      return obj == null;
    }
    public sealed override bool Equals(object obj) { return obj is LeafNode<a> && this.Equals((LeafNode<a>)obj); }
  }
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public partial class Octree<a>: ISpatialTree<a>
    where a: I3DCoordinate
  {
    /// <summary>
    /// Every query starts from this node. Its NodeTypeValue decides whether the search walks
    /// children or only filters one list of points.
    /// </summary>
    internal OctreeNode<a> root;
    public IEnumerable<a> FindAllNeighboursWithin(I3DCoordinate pt, double range)
    {
      // Reads the root case once and dispatches on it. The range test and the tree walk themselves
      // live in OctreeHelpers.
      OctreeNode<a> node = root;
      NodeType<a> nodeType = node.NodeTypeValue;
      // The Tree branch passes both the root node and its slot payload, so the helper can use the
      // node's own data as well as its children. The Leaf branch only filters the root's point
      // list against pt and range.
      if (nodeType is NodeType<a>.Tree) { return Builders.OctreeHelpers.FindAllNeighboursInTree(pt, range, node, ((NodeType<a>.Tree)nodeType).item); }
      else { return Builders.OctreeHelpers.FilterWithinRangeB(pt, range, ((NodeType<a>.Leaf)nodeType).item); }
    }
    /// <summary>
    /// Builds a cubic octree that covers the whole point set and inserts every point. The
    /// leafCapacity argument and the T0 type parameter are not used in this body.
    /// </summary>
    public static Octree<a> BuildOctree<T0>(int leafCapacity, I3DPointSet<a> pointSet)
    {
      // Pads each axis extent by about 0.1. This keeps the cube non-degenerate even when all
      // points share a coordinate. Example: X 0..10, Y 0..4 and Z 0..2 give extents 10.1, 4.1 and
      // 2.1.
      FSharpList<double> extents = FSharpList<double>.Cons(pointSet.MaxX - pointSet.MinX + 0.100000000000000005551115123125783, FSharpList<double>.Cons(pointSet.MaxY - pointSet.MinY + 0.100000000000000005551115123125783, FSharpList<double>.Cons(pointSet.MaxZ - pointSet.MinZ + 0.100000000000000005551115123125783, FSharpList<double>.Empty)));
      FSharpList<double> tail = extents.TailOrNull;
      double largest = extents.HeadOrDefault;
      FSharpList<double> current = tail;
      // Finds the largest extent. The head seeds the maximum; the loop then visits each remaining
      // element while its tail is non-null and stops at the empty terminator. With 10.1, 4.1 and
      // 2.1 it checks 4.1 and then 2.1, and keeps 10.1.
      for (tail = current.TailOrNull; tail != null; tail = current.TailOrNull)
      {
        double next = current.HeadOrDefault;
        if (next > largest) { largest = next; }
        current = tail;
      }
      // The cube side is the largest padded extent, so the cube covers the longest axis and, with
      // room to spare, the shorter ones.
      double side = largest;
      // The centre is the midpoint of the bounding box, so the cube reaches side / 2 each way. In
      // the example the centre is (5, 2, 1) and the cube spans X from -0.05 to 10.05.
      double centreX = (pointSet.MaxX + pointSet.MinX) / 2.0;
      double centreY = (pointSet.MaxY + pointSet.MinY) / 2.0;
      double centreZ = (pointSet.MaxZ + pointSet.MinZ) / 2.0;
      I3DCoordinate centre = new Point3D(new Vector3d(centreX, centreY, centreZ));
      Size size = new Size(side, side, side);
      // The root always starts as a Tree case with eight empty slots, never as a Leaf.
      NodeType<a> treeType = NodeType<a>.NewTree(new TreeNode<a>(new FSharpOption<OctreeNode<a>>[]
      {
        null, null, null, null, null, null, null, null
      }));
      OctreeNode<a> node = new OctreeNode<a>(centre, size, null, treeType, null);
      // Each point is passed, in the point set's enumeration order, to the insertion function
      // bound to the root. An empty point set leaves every slot empty.
      SeqModule.Iterate<a>(new Builders.OctreeHelpers.InsertElementFunc<a>(node), pointSet);
      return new Octree<a>(node);
    }
  }
}
