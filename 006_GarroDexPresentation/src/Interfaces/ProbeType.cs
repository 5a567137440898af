namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// DataModels of Probes and Laser Line Probes.
    /// </summary>
    public enum ProbeType
    {
        /// <summary>
        /// Hard Probe, the 2mm probe.
        /// </summary>
        HardProbe = 0,

        /// <summary>
        /// The original high accuracy probe.
        /// </summary>
        TriggerProbe,

        /// <summary>
        /// Legacy high accuracy probe.
        /// </summary>
        SensorProbe,

        /// <summary>
        /// Intelligent probe with button.
        /// </summary>
        IntelligentProbe,

        /// <summary>
        /// 1st generation Laser Line probe.
        /// </summary>
        LaserLineV1 = ProbLlpType.LlpV1,

        /// <summary>
        /// 2nd generation Laser Line probe.
        /// </summary>
        LaserLineV2 = ProbLlpType.LlpV2,

        /// <summary>
        /// 3rd generation Laser Line probe.
        /// </summary>
        LaserLineV3 = ProbLlpType.LlpV3,

        /// <summary>
        /// 4th generation Laser Line probe.
        /// </summary>
        LaserLineV4 = ProbLlpType.LlpV4,

        /// <summary>
        /// 5th generation Laser Line probe.
        /// </summary>
        LaserLineV5 = ProbLlpType.LlpV5,

        /// <summary>
        /// 6th generation Laser Line probe.
        /// </summary>
        LaserLineV6 = ProbLlpType.LlpV6,

        /// <summary>
        /// Smr Intelligent Probe.
        /// </summary>
        SmrIntelligentProbe,

        //V6 C (ScanArm high resolution) 
        LaserLineV6Color = ProbLlpType.LlpV6Color,

        //V6D SD (ScanArm short distance)
        LaserLineV6SD = ProbLlpType.LlpV6SD,

        //V6D DS (ScanArm deep scan)
        LaserLineV6DS = ProbLlpType.LlpV6DS,

        //gcmR, gcmR2 (ScanArm high-speed)
        LaserLineV7R = ProbLlpType.LlpV7R,

        //gcmP, gcmR2 (ScanArm high resolution)
        LaserLineV7P = ProbLlpType.LlpV7P,

        //gcmS, gcmS2
        LaserLineV7S = ProbLlpType.LlpV7S,

        //gcmE, gcmE2
        LaserLineV7E = ProbLlpType.LlpV7E,

        // Names used by the files of a newer edition; appended, so existing values stay.
        None,
        BallProbe,
        TipToolProbe
    }
}
