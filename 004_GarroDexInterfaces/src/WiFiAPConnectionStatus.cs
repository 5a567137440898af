namespace GarroDex.Interfaces
{
    /// <summary>
    /// Fault is pinned to -1 so that Unknown stays 0, the default of an unset field.
    /// </summary>
    public enum WiFiAPConnectionStatus
    {
        Fault = -1,
        Unknown,
        Disabled,
        Enabled,
        Configuring,
        Unavailable
    }
}
