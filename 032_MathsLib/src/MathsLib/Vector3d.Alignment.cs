namespace MathsLib
{
  // Zero test and the Z-alignment nudge of Vector3d used by cameras (the rest of the class is in MathsLib.cs).
  public sealed partial class Vector3d
  {
    /// <summary>
    /// The nudge, in the vector's own units, that takes a direction off the Z axis.
    /// </summary>
    private const double ZAlignmentOffset = 1e-6;

    public bool IsZero()
    {
      return XComponent == 0.0 && YComponent == 0.0 && ZComponent == 0.0;
    }

    /// <summary>
    /// This vector moved a little along X when direction lies on the Z axis (X and Y both zero),
    /// so that a direction computed from it is no longer parallel to Z; otherwise this vector.
    /// </summary>
    public Vector3d CorrectWhenZAligned(Vector3d direction)
    {
      if (direction.XComponent == 0.0 && direction.YComponent == 0.0 && direction.ZComponent != 0.0)
      {
        return new Vector3d(XComponent + ZAlignmentOffset, YComponent, ZComponent);
      }
      return this;
    }
  }
}
