/*
 * PointXYZ carrying a 16-bit intensity (0 to 65535) that is fixed at construction; ToString lists
 * X, Y, Z and the intensity on separate lines.
 */
using MathsLib;

namespace PointsLib
{
    public class PointXYZi16 : PointXYZ, I3D16BitIntensityPoint
    {
        public ushort Intensity16 { get; private set; }

        public PointXYZi16(double p_x, double p_y, double p_z, ushort intensity) : base(p_x, p_y, p_z) => this.Intensity16 = intensity;

        public PointXYZi16(Vector3d vector, ushort intensity) : base(vector) => this.Intensity16 = intensity;

        public override string ToString() => "{ " + X.ToString() + "\n" + "  " + Y.ToString() + "\n" + "  " + Z.ToString() + "\n" + "  " + Intensity16 + " }";
    }
}
