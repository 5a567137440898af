/*
 * Compares a control-point pair with a candidate pair by the absolute gap between their two
 * separations, so a smaller Difference means closer spacing.
 */
using System;

namespace PointsLib.ControlPoints.ReflectorSearch
{
  public class ParingMatch : IPointParing
  {
    private double _difference;
    public ControlPointParing Paring1 { get; private set; }
    public CandidateParing Paring2 { get; private set; }

    public double Difference { get { return _difference; }}

    public ParingMatch(ControlPointParing paring1, CandidateParing paring2)
    {
      if (paring1 == null) throw new ArgumentNullException("paring1");
      if (paring2 == null) throw new ArgumentNullException("paring2");
      Paring1 = paring1;
      Paring2 = paring2;
      // Example: separations 10.0 and 9.7 give a Difference of 0.3, whichever pair is longer.
      _difference = Math.Abs(Paring1.Difference - Paring2.Difference);
    }
  }
}
