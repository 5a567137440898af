/*
 * Contract for a dialog that loads one probe's compensation log for a device serial number. It
 * also takes a flag for dual seat support.
 */
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Probe;
using System;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Interfaces
{
    public interface IProbeCompensationLogViewModel: IDialog, IDisposable
    {
        string DeviceSerialNumber { get; }
        int ProbeId { get; }
        Task<bool> LoadProbeCompensationLog(ProbeBaseModel probeModel, string deviceSerialNumber, bool dualSeatSupported);
    }
}
