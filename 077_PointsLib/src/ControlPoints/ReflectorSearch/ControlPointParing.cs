/*
 * Pairs two control points and stores the distance between their positions as Difference.
 */
namespace PointsLib.ControlPoints.ReflectorSearch
{
  public class ControlPointParing : IPointParing
  {
    private double _separation;
    public ControlPoint ControlPoint1 { get; private set; }
    public ControlPoint ControlPoint2 { get; private set; }

    public double Difference
    {
      get { return _separation; }
    }

    public ControlPointParing(ControlPoint control_point_1, ControlPoint control_point_2)
    {
      // There is no null check here, so a null point fails on the distance line below.
      ControlPoint1 = control_point_1;
      ControlPoint2 = control_point_2;
      _separation = (ControlPoint1.Position.AsVector3d() - ControlPoint2.Position.AsVector3d()).Magnitude;
    }
  }
}
