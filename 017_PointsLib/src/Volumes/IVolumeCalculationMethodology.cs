/*
 * Computes a volume as a double and gives a text description.
 */
namespace PointsLib.Volumes
{
    public interface IVolumeCalculationMethodology
    {
        double ComputeVolume();
        string GetDescriptionString();
    }
}
