/*
 * Exposure algorithms for scanning; FixedExposure is zero, the default, and what
 * ValueAsScanArmAlgorithm returns for unmatched text.
 */
namespace GarroDex.Server.ProbeManagement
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
