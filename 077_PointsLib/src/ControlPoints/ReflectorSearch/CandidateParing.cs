/*
 * Pairs two candidate control points and stores the straight-line distance between their positions
 * as Difference.
 */
using System;

namespace PointsLib.ControlPoints.ReflectorSearch
{
  public class CandidateParing : IPointParing
  {
    private double _separation;
    public CandidateControlPoint Candidate1 { get; private set; }
    public CandidateControlPoint Candidate2 { get; private set; }

    public double Difference
    {
      get { return _separation; }
    }

    public CandidateParing(CandidateControlPoint candidate1, CandidateControlPoint candidate2)
    {
      if (candidate1 == null) throw new ArgumentNullException("candidate1");
      if (candidate2 == null) throw new ArgumentNullException("candidate2");

      Candidate1 = candidate1;
      Candidate2 = candidate2;
      // The distance is worked out once here, so a later move of either candidate's position does
      // not change Difference.
      _separation = (Candidate1.Position.AsVector3d() - Candidate2.Position.AsVector3d()).Magnitude;
    }
  }
}
