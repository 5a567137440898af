namespace GarroDex.Server.ProbeManagement
{

    /// <summary>
    /// Order differs from the XML switch (V6SD before V6DS), so persisted ordinals rely on this
    /// order.
    /// </summary>
    public enum LaserLineProbeModel
    {
        V1,
        V2,
        V3,
        V4,
        V5,
        V6,
        V6SD,
        V6DS,
        V6Color,
        V7R,
        V7P,
        V7S,
        V7E,
        /// <summary>
        /// No model known. Kept last so the persisted ordinals above stay as they are.
        /// </summary>
        Undefined
    }

}
