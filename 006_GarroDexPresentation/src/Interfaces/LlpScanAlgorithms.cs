namespace GarroDex.Presentation.Interfaces
{
    public enum LlpScanAlgorithms
    {
        /// <summary>
        /// FixedExposure is the only member not named as an automatic mode.
        /// </summary>
        FixedExposure,    
        AutoExposureHighQuality,
        AutoExposureMidQuality,
        AutoExposureLowQuality,
        AutoFull,
        AutoNormal,
        AutoHighlyReflective,
        AutoPlasticReflective,
        AutoMetalReflective,
        AutoHighContrast,
        AutoHdr,

        // The SDK automatic setting (VelnonorScanAlgorithm.Auto); a later edition's name, numbered as the SDK value.
        Auto = 12
    }
}
