/*
 * Carries one laser line probe update on top of IGarroDexUpdate: point coordinates as three
 * separate X, Y and Z arrays, plus exposure, pixel, width, COGCount, saturation, intensity and
 * frame-rate figures.
 */
namespace GarroDex.Interfaces
{
    public interface ILaserLineProbeUpdate : IGarroDexUpdate
    {
        double[] VarXs { get; set; }
        double[] VarYs { get; set; }
        double[] VarZs { get; set; }
        int Exposure { get; set; }
        int MaxPixel { get; set; }
        int AverageWidth { get; set; }
        int COGCount { get; set; }
        int DynamicExposure { get; set; }
        double DynamicExposureTime { get; set; }
        double Saturation { get; set; }
        int LaserIntensity { get; set; }
        double FramesPerSecond { get; set; }
    }
}
