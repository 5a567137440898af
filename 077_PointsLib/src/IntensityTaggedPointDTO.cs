/*
 * Plain settable holder for a point's coordinates, byte intensity and byte user data, with no
 * checks.
 */
namespace PointsLib
{
    public class IntensityTaggedPointDTO
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public byte Intensity { get; set; }
        public byte UserData { get; set; }
    }
}
