namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Temperature sensors usage status in the Arm Encoders.
    /// </summary>
    public enum TemperatureStatus
    {
        /// <summary>
        /// Still recording temperatures data sample.
        /// </summary>
        Sampling = 0,

        /// <summary>
        /// No data after sample. Arm is stable.
        /// </summary>
        Stable = 1,

        /// <summary>
        /// There is valid data, arm is not stable.
        /// </summary>
        Unstable = 2,
    }
}
