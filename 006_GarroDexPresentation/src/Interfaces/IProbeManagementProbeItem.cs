/*
 * Contract for a probe list item that loads a probe model together with its device and exposes
 * IsMyProbe. It reports changes through INotifyPropertyChanged.
 */
using GarroDex.Presentation.DataModels.Probe;
using System.ComponentModel;
using GarroDex.Interfaces;

namespace GarroDex.Presentation.Interfaces
{
    public interface IProbeManagementProbeItem : INotifyPropertyChanged
    {
        ProbeBaseModel ProbeModel { get; }
        bool IsMyProbe { get; }
        bool LoadData(ProbeBaseModel probeModel, GarroDexModel device);
    }
}
