namespace GarroDex.Interfaces
{
    /// <summary>
    /// Fault is -1 and Unknown is 0, so a default-initialised status reads as Unknown.
    /// </summary>
    public enum WiFiClientConnectionStatus
    {
        Fault = -1,
        Unknown,
        Disconnected,
        Scanning,
        Connected,
        Unavailable,

        // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
        ModeEnabled = Unavailable + 1
    }
}
