namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Laser Line Probe types, by version number.
    /// </summary>
    public enum ProbLlpType
    {
        /// <summary>
        /// Version one
        /// </summary>
        LlpV1 = 4,

        /// <summary>
        /// Version two
        /// </summary>
        LlpV2 = 5,

        /// <summary>
        /// Version three 
        /// </summary>
        LlpV3 = 6,

        /// <summary>
        /// Version four
        /// </summary>
        LlpV4 = 7,

        /// <summary>
        /// Version five 
        /// </summary>
        LlpV5 = 8,

        /// <summary>
        /// Version six 
        /// </summary>
        LlpV6 = 9,

        //Version six color
        LlpV6Color = 11,

        //Version six short-distance
        LlpV6SD = 12,

        //Version six deep-scan
        LlpV6DS = 13,

        //gcmR, gcmR2
        LlpV7R = 14,

        //gcmR, gcmR2 spatial
        LlpV7P = 15,

        //gcmS, gcmS2
        LlpV7S = 16,

        //gcmE, gcmE2
        LlpV7E = 17
    }
}
