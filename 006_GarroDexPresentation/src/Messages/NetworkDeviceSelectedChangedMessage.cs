/*
 * Mutable message holding one device serial number string, set after construction.
 */
namespace GarroDex.Presentation.Messages
{
    public class NetworkDeviceSelectedChangedMessage
    {
        public string DeviceSerialNumber { get; set; }
    }
}
