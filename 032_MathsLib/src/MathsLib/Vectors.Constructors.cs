namespace MathsLib
{
  // The constructors of Vector3d and Vector2d (the rest of both classes is in MathsLib.cs).
  public sealed partial class Vector3d
  {
    /// <summary>
    /// The unit and zero vectors are set up by the library's start-up code (Adapters.Closures),
    /// which runs before the first use of Vector3d.
    /// </summary>
    static Vector3d()
    {
      _ = Adapters.Closures.Counter;
    }

    public Vector3d(double x, double y, double z)
    {
      this.XComponent = x;
      this.YComponent = y;
      this.ZComponent = z;
    }
  }

  public sealed partial class Vector2d
  {
    public Vector2d(double x, double y)
    {
      this.xComponent = x;
      this.yComponent = y;
    }
  }

  // The constructor of VectorNd (the rest of the class is in VectorNd.cs).
  public sealed partial class VectorNd
  {
    public VectorNd(double[] components)
    {
      this.components = components;
    }
  }
}
