/*
 * Pairs a named point's loaded coordinates with calculated ones. The calculated values are
 * nullable and can be left unset.
 */
namespace PointsLib.DTO {
    public class MatchedPointDTO {
        public string PointName { get; set; }
        public double LoadedX { get; set; }
        public double LoadedY { get; set; }
        public double LoadedZ { get; set; }
        public double? CalculatedX { get; set; }
        public double? CalculatedY { get; set; }
        public double? CalculatedZ { get; set; }
    }
}
