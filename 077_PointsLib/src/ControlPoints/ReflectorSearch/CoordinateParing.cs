/*
 * Pairs two 3D coordinates and stores the Euclidean distance between them as Difference, worked
 * out once in the constructor.
 */
using PointsLib.Rendering;

namespace PointsLib.ControlPoints.ReflectorSearch
{
  public class CoordinateParing : IPointParing
  {
    private double _separation;
    public I3DCoordinate Point1 { get; private set; }
    public I3DCoordinate Point2 { get; private set; }

    public double Difference
    {
      get { return _separation; }
    }

    public CoordinateParing(I3DCoordinate point1, I3DCoordinate point2)
    {
      Point1 = point1;
      Point2 = point2;
      _separation = (Point1.AsVector3d() - Point2.AsVector3d()).Magnitude;
    }
  }
}
