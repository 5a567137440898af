/*
 * Holds one point's coordinates, byte intensity, echo number and scan line number as settable
 * properties.
 */
namespace PointsLib.DTO {
    public class SR50PointDTO {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public byte Intensity { get; set; }
        public int EchoNumber { get; set; }
        public int ScanLineNumber { get; set; }
    }
}
