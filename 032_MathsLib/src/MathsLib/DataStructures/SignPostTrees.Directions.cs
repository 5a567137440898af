namespace MathsLib.DataStructures
{
  // The sibling direction that SearchFoldPath (SignPostTrees.cs) turns to.
  public static partial class SignPostTrees
  {
    /// <summary>
    /// The sibling direction: Left for Right and Right for Left.
    /// </summary>
    public static DirectionChoice other(DirectionChoice direction)
    {
      return direction.IsLeft ? DirectionChoice.Right : DirectionChoice.Left;
    }
  }
}
