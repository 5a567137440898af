/*
 * Adds read-only description, firmware version, IP address and MAC address to INetworkDevice for
 * Ethernet devices.
 */
namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Provides Network information.
    /// </summary>
    public interface INetworkEthernetDevice : INetworkDevice
    {
        string Description { get; }
        string FirmwareVersion { get; }
        string IpAddress { get; } 
        string MacAddress { get; }
    }
}
