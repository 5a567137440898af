using System;
using System.Threading.Tasks;
using GarroDex.Interfaces;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the Atl Service and methods to general management.
    /// </summary>
    public interface IAtlServiceManager : IDisposable
    {
        /// <summary>
        /// Device manager obtained from the Atl service; see IsConnectedToDeviceManager for whether
        /// a connection is open.
        /// </summary>
        IGarroDexManager DeviceManager { get; }

        bool IsConnectedToDeviceManager { get; }

        /// <summary>
        /// Opens the connection that DeviceManager depends on.
        /// </summary>
        Task ConnectToDeviceManagerAsync();

        Task<bool> DisconnectFromDeviceManagerAsync();
    }
}
