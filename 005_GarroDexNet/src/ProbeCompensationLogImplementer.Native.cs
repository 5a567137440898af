using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class ProbeCompensationLogImplementer
    {
        public virtual bool DeleteProbeCompensation(string garroDexSerialNumber, IProbeCompensation probeCompensation, int probesListId)
        {
            return offline_api.Command(nameof(DeleteProbeCompensation), garroDexSerialNumber, probeCompensation, probesListId);
        }

        public virtual IProbeCompensation[] GetProbeCompensationLog(string garroDexSerialNumber, int probesListId)
        {
            IProbeCompensation[] value;
            offline_api.TryRead(nameof(GetProbeCompensationLog), out value, garroDexSerialNumber, probesListId);
            return value ?? new IProbeCompensation[0];
        }

        public virtual bool SetActiveCompensation(string garroDexSerialNumber, IProbeCompensation probeCompensation, int probesListId)
        {
            return offline_api.Command(nameof(SetActiveCompensation), garroDexSerialNumber, probeCompensation, probesListId);
        }
    }
}
