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
        Unavailable,

        // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
        ModeEnabled = Enabled,
        Connected = Unavailable + 1
    }
}
