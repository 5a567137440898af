/*
 * Carries a point's X, Y and Z with a byte intensity from 0 to 255.
 */
namespace PointsLib.DTO {
    public class IntensityPointDTO {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public byte Intensity { get; set; }

        /// <summary>
        /// This is the only constructor, so every instance must be given all four values up front.
        /// </summary>
        public IntensityPointDTO(double x, double y, double z, byte intensity) {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.Intensity = intensity;
        }
    }
}
