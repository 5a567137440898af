/*
 * Plain X, Y, Z holder. The parameterless constructor leaves all three at zero.
 */
namespace PointsLib.DTO {
    public class PointXYZDTO {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public PointXYZDTO() { }

        public PointXYZDTO(double x,double y, double z) {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
    }
}
