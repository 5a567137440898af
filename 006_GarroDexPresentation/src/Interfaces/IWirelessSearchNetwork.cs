/*
 * Contract for a wireless network search dialog started for a USB device. It exposes a Device, the
 * selected network, a settable network configuration and a settable previously selected SSID.
 */
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Arm;
using System;

namespace GarroDex.Presentation.Interfaces
{
    public interface IWirelessSearchNetwork : IDialog, IDisposable
    {
        NetworkConfigurationModel NetworkConfiguration { get; set; }
        NetworkDataModel SelectedNetwork { get; }
        string PreviousSelectedNetworkSSID { get; set; }
        INetworkConfigurationUsbDevice Device { get; }
        void StartConfiguration(INetworkConfigurationUsbDevice device);
    }
}
