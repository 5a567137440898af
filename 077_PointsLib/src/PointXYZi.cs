/*
 * PointXYZ with an 8-bit intensity that can only be set at construction; ToString prints the three
 * coordinates and the intensity on separate lines.
 */
using MathsLib;

namespace PointsLib
{
    public class PointXYZi : PointXYZ, I3DIntensityPoint
    {
        public byte Intensity { get; private set; }

        public PointXYZi(double p_x, double p_y, double p_z, byte intensity) : base(p_x, p_y, p_z) => this.Intensity = intensity;

        public PointXYZi(Vector3d vector, byte intensity) : base(vector) => this.Intensity = intensity;

        public override string ToString() => "{ " + X.ToString() + "\n" + "  " + Y.ToString() + "\n" + "  " + Z.ToString() + "\n" + "  " + Intensity + " }";
    }
}
