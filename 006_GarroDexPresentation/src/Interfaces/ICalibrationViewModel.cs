/*
 * Contract for a calibration dialog tied to a device serial number that exposes a compensation
 * status and loads its data asynchronously.
 */
using GarroDex.Presentation.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Interfaces
{
    public interface ICalibrationViewModel: IDialog, IDisposable
    {
        string DeviceSerialNumber { get; }
        CompensationStatus CompensationStatus { get; }

        Task LoadData(string deviceSerialNumber, bool tryToConnectToDevice = false);
    }
}
