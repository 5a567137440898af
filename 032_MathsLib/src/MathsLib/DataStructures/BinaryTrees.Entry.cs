using Microsoft.FSharp.Core;

namespace MathsLib.DataStructures
{
  // The public entry points that start the recursive helpers of BinaryTrees.cs at depth 0.
  public static partial class BinaryTrees
  {
    /// <summary>
    /// Rebuilds the tree with f applied to every value, keeping its shape.
    /// </summary>
    public static BinaryTree<b> map<a, b>(FSharpFunc<a, b> f, int parallelToDepth, BinaryTree<a> tree)
    {
      return MapTree<a, b>(f, parallelToDepth, 0, tree);
    }

    /// <summary>
    /// Folds the tree bottom-up with combine(left, value, right); baseCaseFunction gives the value
    /// of a subtree it answers Some for, and must answer Some for Empty.
    /// </summary>
    public static a foldBase<a, b>(FSharpFunc<a, FSharpFunc<b, FSharpFunc<a, a>>> combine, FSharpFunc<BinaryTree<b>, FSharpOption<a>> baseCaseFunction, int parallelToDepth, BinaryTree<b> tree)
    {
      return FoldTree<b, a>(combine, baseCaseFunction, parallelToDepth, 0, tree);
    }

    /// <summary>
    /// Builds a tree of the same shape in which each node holds add3(leftRoot, f(value), rightRoot).
    /// </summary>
    public static BinaryTree<b> accumulateUpwards3<b, a>(b zero, FSharpFunc<a, b> f, FSharpFunc<b, FSharpFunc<b, FSharpFunc<b, b>>> add3, int parallelToDepth, BinaryTree<a> tree)
    {
      return AccumulateUpwards<a, b>(zero, f, add3, parallelToDepth, 0, tree);
    }

    /// <summary>
    /// The sibling direction: Left for Right and Right for Left.
    /// </summary>
    public static DirectionChoice other(DirectionChoice direction)
    {
      return direction.IsLeft ? DirectionChoice.Right : DirectionChoice.Left;
    }
  }
}
