namespace GarroDex.Presentation.ViewModels.Probe
{
    /// <summary>
    /// Algorithm for the system to specify how to automatically calculate the color exposure.
    /// </summary>
    public enum ColorAlgorithm
    {
        /// <summary>
        /// Fixed exposure.
        /// </summary>
        FixedExposure = 0,

        /// <summary>
        /// User specify the auto exposure setting.
        /// </summary>
        AutoExposure = 1,

        // Names used by the files of a newer edition; appended, so existing values stay.
        Surface = 2
    }
}
