/*
 * Message holding one INetworkEthernetDevice reference, given at construction and exposed through
 * a get-only property.
 */
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Messages
{
    public class NetworkDeviceDeletedMessage
    {
        public NetworkDeviceDeletedMessage(INetworkEthernetDevice networkEthernetDevice)
        {
            NetworkEthernetDevice = networkEthernetDevice;
        }

        public INetworkEthernetDevice NetworkEthernetDevice { get; }
    }
}
