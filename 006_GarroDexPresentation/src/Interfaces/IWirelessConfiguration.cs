/*
 * Contract for a wireless configuration dialog that starts asynchronously for a USB device. It
 * exposes network configurations and the selected network SSID.
 */
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Arm;
using System;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Interfaces
{
    public interface IWirelessConfiguration : IDialog, IDisposable
    {
        NetworkConfigurationModel NetworkConfigurations { get; }
        string SelectedNetworkSSID { get; }
        Task<bool> StartConfiguration(INetworkConfigurationUsbDevice device);
    }
}
