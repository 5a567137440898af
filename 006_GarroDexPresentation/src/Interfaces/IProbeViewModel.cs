/*
 * Contract for a probe dialog that can show an existing probe, start a new one from a ProbeType or
 * a model, or load one to clone. Each of these takes a device serial number. The ProbeAdded and
 * ProbeEdited events carry DeviceEventArgs.
 */
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Probe;
using System;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Interfaces
{
    public interface IProbeViewModel : IDialog, IDisposable
    {
        event EventHandler<DeviceEventArgs> ProbeAdded;
        event EventHandler<DeviceEventArgs> ProbeEdited;
        ProbeBaseModel ProbeBaseModel { get; }
        string DeviceSerialNumber { get; }
        int? ProbeId { get; } 
        string Name { get; }

        Task<bool> SetCurrentProbe(ProbeBaseModel probeModel, string deviceSerialNumber);
        Task<bool> LoadNewProbeData(string deviceSerialNumber, ProbeType newProbeType);
        Task<bool> LoadNewProbeData(string deviceSerialNumber, ProbeBaseModel probeModel);
        Task<bool> LoadProbeToClone(string deviceSerialNumber, ProbeBaseModel probeToCloneModel);
    }
}
