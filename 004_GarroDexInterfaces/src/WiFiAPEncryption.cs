namespace GarroDex.Interfaces
{
    /// <summary>
    /// Implicit values start at None = 0. Reordering the members changes what stored numbers mean.
    /// </summary>
    public enum WiFiAPEncryption
    {
        None,
        Wep,
        WpaPskTkip,
        WpaPskCcmp,
        Wpa2PskTkip,
        Wpa2PskCcmp,
        WpaPreSharedKey
    }
}
