using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class ProbesListImplementer
    {
        public virtual int AddProbeToList(string garroDexSerialNumber, string probeName, double diameter, double expansionCoefficient, bool isFavorite, string customImageId)
        {
            // -1 is the id of no probe: the probe was not added.
            int value;
            if (!offline_api.TryRead(nameof(AddProbeToList), out value, garroDexSerialNumber, probeName, diameter, expansionCoefficient, isFavorite, customImageId))
                return -1;
            return value;
        }

        public virtual bool DeleteProbeFromList(string garroDexSerialNumber, int probeId)
        {
            return offline_api.Command(nameof(DeleteProbeFromList), garroDexSerialNumber, probeId);
        }

        public virtual ProbesList GetProbesList(string garroDexSerialNumber)
        {
            // Without an answer every list is empty.
            ProbesList value;
            if (!offline_api.TryRead(nameof(GetProbesList), out value, garroDexSerialNumber))
            {
                value.GeneralProbes = new IProbe[0];
                value.TouchProbes = new IProbe[0];
                value.SensorProbes = new IProbe[0];
                value.LaserLineProbes = new ILaserLineProbe[0];
                value.IntelligentProbes = new IProbe[0];
            }
            return value;
        }

        /// <summary>
        /// The probe lists are kept for all users of the machine, in VELNONOR\GarroDexUsb under
        /// the common application data folder.
        /// </summary>
        public virtual string GetProbesListDefaultDirectory()
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VELNONOR", "GarroDexUsb");
        }

        public virtual bool UpdateAuxiliarySwitch(int probeId, bool enabled)
        {
            return offline_api.Command(nameof(UpdateAuxiliarySwitch), probeId, enabled);
        }

        public virtual bool UpdateCustomImageId(int probeId, string customImageId)
        {
            return offline_api.Command(nameof(UpdateCustomImageId), probeId, customImageId);
        }

        public virtual bool UpdateFavoriteProbe(int probeId, bool isFavorite)
        {
            return offline_api.Command(nameof(UpdateFavoriteProbe), probeId, isFavorite);
        }

        public virtual bool UpdateIProbeAsHardProbe(int probeId, bool iProbeAsHardProbe)
        {
            return offline_api.Command(nameof(UpdateIProbeAsHardProbe), probeId, iProbeAsHardProbe);
        }
    }
}
