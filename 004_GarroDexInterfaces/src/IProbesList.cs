/*
 * Manages a device's probes list. GetProbesList returns probes grouped into five typed arrays, and
 * AddProbeToList creates an entry and returns an integer. The remaining methods address entries by
 * an integer probeId and report success as a one-byte bool.
 */
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    /// <summary>
    /// Sequential layout fixes the order of the array fields for marshaling. Laser-line probes use
    /// their own ILaserLineProbe type, while the other four groups share IProbe.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ProbesList
    {
        public IProbe[] GeneralProbes;
        public IProbe[] TouchProbes;
        public IProbe[] SensorProbes;
        public ILaserLineProbe[] LaserLineProbes;
        public IProbe[] IntelligentProbes;
    }

    public interface IProbesList
    {
        //Get the default directory where the Probes lists are stored.
        string GetProbesListDefaultDirectory();

        ProbesList GetProbesList(string garroDexSerialNumber);

        /// <summary>
        /// DeleteProbeFromList also needs the device serial number, but the Update methods take
        /// only the probe id.
        /// </summary>
        int AddProbeToList(string garroDexSerialNumber, string probeName, double diameter,
                        double expansionCoefficient, [MarshalAs(UnmanagedType.U1)] bool isFavorite,
                        string customImageId);
        [return: MarshalAs(UnmanagedType.U1)]
        bool DeleteProbeFromList(string garroDexSerialNumber, int probeId);

        [return: MarshalAs(UnmanagedType.U1)]
        bool UpdateFavoriteProbe(int probeId, [MarshalAs(UnmanagedType.U1)] bool isFavorite);

        [return: MarshalAs(UnmanagedType.U1)]
        bool UpdateIProbeAsHardProbe(int probeId, [MarshalAs(UnmanagedType.U1)] bool iProbeAsHardProbe);

        [return: MarshalAs(UnmanagedType.U1)]
        bool UpdateAuxiliarySwitch(int probeId, [MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        bool UpdateCustomImageId(int probeId, string customImageId);
    }
}
