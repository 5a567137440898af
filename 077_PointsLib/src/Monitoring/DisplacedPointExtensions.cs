/*
 * Signed thickness and thickness vector for a displaced point, where the thickness vector is the
 * displacement reversed and the sign comes from how that vector lies against the line from the
 * scanner to the reference point.
 */
using System;
using PointsLib;
using MathsLib;

namespace PointsLib.Monitoring
{
    public static class DisplacedPointExtensions
    {
        public static double GetThickness(this IDisplacedPoint point)
        {
            if (point == null) { throw new ArgumentNullException("point"); }

            // With t = -Displacement, this returns sign(Displacement · (reference - scanner)) *
            // |Displacement|. For example, displacement (0,0,1) and reference minus scanner
            // (0,0,5) give t = (0,0,-1), dot -5, sign -1, and a result of +1. It is zero when the
            // displacement is zero or perpendicular to that line.
            return -(Math.Sign(point.GetThinknessVector().Dot(point.ReferencePoint.AsVector3d() - point.ScannerLocation.AsVector3d())) * point.GetThinknessVector().Magnitude);
        }

        public static Vector3d GetThinknessVector(this IDisplacedPoint point)
        {
            if (point == null) { throw new ArgumentNullException("point"); }

            // GetThickness calls this twice, once for the sign and once for the magnitude.
            return -1 * point.Displacement;
        }
    }
}
