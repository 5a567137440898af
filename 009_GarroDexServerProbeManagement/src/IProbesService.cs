/*
 * Public contract for reading and changing one GarroDex's probe list as DTOs, with every call
 * first naming the GarroDex by its serial number string.
 */
namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// Probe list operations scoped to one GarroDex serial number. Probe ids and compensation ids
    /// apply only inside that list.
    /// </summary>
    public interface IProbesService
    {
        string ProbesListDirectory { get; }
        ProbesListDto GetProbesList(string garroDexSerialNumber);
        void ClearProbesList(string garroDexSerialNumber);
        /// <summary>
        /// Three lookups of a single probe: by its list-scoped id, by name, or by the probe's own
        /// serial number, which differs from the GarroDex serial number passed first.
        /// </summary>
        ProbeDto GetProbeById(string garroDexSerialNumber, long id);
        ProbeDto GetProbeByName(string garroDexSerialNumber, string name);
        ProbeDto GetProbeBySerialNumber(string garroDexSerialNumber, string serialNumber);
        /// <summary>
        /// Add and update send the whole ProbeDto, while delete needs only the probe id.
        /// </summary>
        void AddProbe(string garroDexSerialNumber, ProbeDto probe);
        void UpdateProbe(string garroDexSerialNumber, ProbeDto probe);
        void DeleteProbe(string garroDexSerialNumber, long probeId);
        /// <summary>
        /// Each of these changes one setting of one probe by id without sending the full ProbeDto.
        /// </summary>
        void UpdateFavorite(string garroDexSerialNumber, long probeId, bool isFavorite);
        void UpdateIntelligentProbeAsHardProbe(string garroDexSerialNumber, long probeId, bool enabled);
        void UpdateAuxiliarySwitch(string garroDexSerialNumber, long probeId, bool enabled);
        /// <summary>
        /// Compensation calls name a probe by id and, under it, a compensation by id; the log for a
        /// probe comes back as an array.
        /// </summary>
        CompensationDto[] GetCompensationLog(string garroDexSerialNumber, long probeId);
        void AddOrUpdateProbeCompensation(string garroDexSerialNumber, long probeId, CompensationDto compensation);
        /// <summary>
        /// Marks one existing compensation in the probe's log as active by its id, instead of
        /// adding or changing an entry.
        /// </summary>
        void SetActiveProbeCompensation(string garroDexSerialNumber, long probeId, long compensationId);
        void DeleteProbeCompensation(string garroDexSerialNumber, long probeId, long compensationId);
        /// <summary>
        /// Known master sphere and plane compensation settings are held per GarroDex, not per
        /// probe.
        /// </summary>
        KnownMasterSphereDto GetKnownMasterSphere(string garroDexSerialNumber);
        /// <summary>
        /// Each getter here has a setter that takes the same DTO type it returns.
        /// </summary>
        void SetKnownMasterSphere(string garroDexSerialNumber, KnownMasterSphereDto knownMasterSphere);
        PlaneCompensationDto GetPlaneCompensation(string garroDexSerialNumber);
        void SetPlaneCompensation(string garroDexSerialNumber, PlaneCompensationDto compensation);
    }

}
