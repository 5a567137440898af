/*
 * Texture exposure choice: either fixed or automatic exposure.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public enum ScanArmTextureAlgorithm
    {
        FixedExposure,
        AutoExposure,
    }
}
