namespace MathsLib.DataStructures
{
  // The Invoke halves of closures declared in BinaryTrees.cs.
  public static partial class BinaryTrees
  {
    internal sealed partial class AddCurriedHolder<b>
    {
      /// <summary>Turns a two-argument add into add(add(x, y), z).</summary>
      public override b Invoke(b x, b y, b z)
      {
        return @add.Invoke(@add.Invoke(x).Invoke(y)).Invoke(z);
      }
    }

    internal sealed partial class AddAdapter<b>
    {
      public override b Invoke(b x, b y, b z)
      {
        return @add.Invoke(@add.Invoke(x).Invoke(y)).Invoke(z);
      }
    }

    internal sealed partial class AnnotateClosure<a, b>
    {
      public override BinaryTree<System.Tuple<a, b>> Invoke(int parallelToDepth, BinaryTree<a> tree)
      {
        return annotate3<a, b>(Mapper, zero, add3, parallelToDepth, tree);
      }
    }
  }
}
