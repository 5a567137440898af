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
        WpaPreSharedKey,

        // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
        TKIP = WpaPskTkip,
        WPA_PSK_CCMP = WpaPskCcmp,
        WPA2_TKIP = Wpa2PskTkip,
        WPA2_CCMP = Wpa2PskCcmp,
        WPA2PSK = Wpa2PskCcmp,
        WPA3_128 = WpaPreSharedKey + 1,
        WPA3_256,
        Reserved
    }
}
