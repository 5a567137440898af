/*
 * Contract for a selectable network adapter. It wraps a settable host adapter, reports whether it
 * is the current adapter and can be selected asynchronously. It also exposes CanAddEthernetDevice
 * beside AddEthernetDevice, which takes an IP address string.
 */
using GarroDex.Interfaces;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Provides Network information.
    /// </summary>
    public interface ISelectableNetworkAdapter : INetworkAdapter
    {
        INetworkConfigurationHostAdapter Adapter { get; set; }
        bool IsCurrentAdapter { get; }
        Task<bool> SelectAdapter();
        bool CanAddEthernetDevice { get; }
        Task AddEthernetDevice(string ipAddress);
    }
}
