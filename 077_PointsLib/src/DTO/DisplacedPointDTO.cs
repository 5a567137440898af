/*
 * Holds a point's position, byte intensity and displacement as plain settable properties.
 */
namespace PointsLib.DTO {
    public class DisplacedPointDTO {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public byte Intensity { get; set; }
        public double Displacement { get; set; }
    }
}
