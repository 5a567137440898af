/*
 * Contract for a network device with a connection id and serial number, and a read-only selection
 * flag changed through UpdateIsDeviceSelect.
 */
namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Provides Network information.
    /// </summary>
    public interface INetworkDevice
    {
        int ConnectionId { get; }
        string SerialNumber { get; }
        bool IsDeviceSelected { get; }

        void UpdateIsDeviceSelect(bool isSelected);
    }
}
