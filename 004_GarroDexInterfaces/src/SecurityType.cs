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
        NotSecured,

        // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
        IBSS = Ibss,
        WPA_PSK = WpaPsk,
        WPA_EAP = WpaEap,
        WPA2_PSK = Wpa2Psk,
        WPA2_EAP = Wpa2Eap,
        Wpa2PersonalPassword = Wpa2Psk,
        Open = NotSecured,
        Wpa3PersonalPassword = NotSecured + 1
    }
}
