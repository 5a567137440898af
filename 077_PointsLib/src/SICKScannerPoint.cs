/*
 * 2D scanner point: a PointXY plus an 8-bit intensity and an echo number, both settable after
 * construction.
 */
using MathsLib;

namespace PointsLib
{
    public class SICKScannerPoint : PointXY, ISICKScannerPoint2D
    {
        public byte Intensity { get; set; }

        public int EchoNumber { get; set; }

        public SICKScannerPoint(double x, double y, byte intensity, int echoNumber) : this(x, y)
        {
            Intensity = intensity;
            EchoNumber = echoNumber;
        }

        public SICKScannerPoint(double p_x, double p_y) : base(p_x, p_y) { }
    }
}
