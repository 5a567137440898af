/*
 * Public profile operations on LaserLineProbeProfileDto values per numeric serial number; get and
 * delete find a profile by model plus id, while add and update pass the whole DTO.
 */
using System.Collections.Generic;

namespace GarroDex.Server.ProbeManagement
{

    public interface ILaserLineProfilesService
    {
        IEnumerable<LaserLineProbeProfileDto> GetProfilesByModel(long serialNumber, LaserLineProbeModel model);
        LaserLineProbeProfileDto GetProfileById(long serialNumber, LaserLineProbeModel model, long id);
        void AddProfile(long serialNumber, LaserLineProbeProfileDto profileDto);
        void UpdateProfile(long serialNumber, LaserLineProbeProfileDto profileDto);
        void DeleteProfile(long serialNumber, LaserLineProbeModel model, long id);
    }

}
