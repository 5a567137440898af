/*
 * Contract for a dialog that loads network configurations either by serial number or from a USB
 * device, each returning a bool.
 */
using System;
using System.Threading.Tasks;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;

namespace GarroDex.Presentation.Interfaces
{
    public interface INetworkConfiguration : IDialog, IDisposable
    {
        Task<bool> LoadConfigurations(string deviceSerialNumber);
        Task<bool> LoadConfigurations(INetworkConfigurationUsbDevice device);
    }
}
