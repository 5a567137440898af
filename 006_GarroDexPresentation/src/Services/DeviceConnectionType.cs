namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// List of possible connection types.
    /// </summary>
    public enum DeviceConnectionType
    {
        /// <summary>
        /// Not connected device.
        /// </summary>
        None = 0,
        /// <summary>
        /// USB connection type.
        /// </summary>
        Usb,
        /// <summary>
        /// Bluetooth connection type.
        /// </summary>
        Bluetooth,
        /// <summary>
        /// Ethernet connection type.
        /// </summary>
        Ethernet,
        /// <summary>
        /// WiFi connection type.
        /// </summary>
        Wifi,
        /// <summary>
        /// Serial connection type.
        /// </summary>
        Serial,
    }
}
