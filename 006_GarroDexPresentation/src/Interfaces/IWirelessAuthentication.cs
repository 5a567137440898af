/*
 * Contract for a wireless authentication dialog. StartConfiguration takes a USB device, and
 * StartAuthentication takes a chosen network and a configuration. The dialog also exposes a
 * network configuration and a selected network as read-only properties.
 */
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Arm;
using System;

namespace GarroDex.Presentation.Interfaces
{
    public interface IWirelessAuthentication : IDialog, IDisposable
    {
        NetworkConfigurationModel NetworkConfiguration { get; }
        NetworkDataModel SelectedNetwork { get; }

        void StartConfiguration(INetworkConfigurationUsbDevice device);

        void StartAuthentication(NetworkDataModel selectedNetwork, NetworkConfigurationModel networkConfiguration);
    }
}
