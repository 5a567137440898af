/*
 * Contract for a network configuration dialog that starts asynchronously for a USB device and
 * returns a bool.
 */
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Interfaces
{
    public interface INetworkConfigViewModel : IDialog, IDisposable
    {
        Task<bool> StartConfiguration(INetworkConfigurationUsbDevice device);
    }
}
