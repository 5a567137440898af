namespace GarroDex.Interfaces
{
    /// <summary>
    /// Members rely on implicit values starting at 0, so inserting a member renumbers every later
    /// one.
    /// </summary>
    public enum SecurityType
    {
        None,
        Ibss,
        Wep,
        WpaPsk,
        WpaEap,
        Wpa2Psk,
        Wpa2Eap,
        NotSecured
    }
}
