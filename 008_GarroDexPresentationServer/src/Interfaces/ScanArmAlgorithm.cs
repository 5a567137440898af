/*
 * Exposure algorithm choices: one fixed exposure followed by ten Automatic variants named by level
 * or surface type.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public enum ScanArmAlgorithm
    {
        FixedExposure,
        AutomaticHigh,
        AutomaticMid,
        AutomaticLow,
        AutomaticFull,
        AutomaticNormal,
        AutomaticHighlyReflective,
        AutomaticPlasticReflective,
        AutomaticMetalReflective,
        AutomaticHighContrast,
        AutomaticHdr
    }
}
