/*
 * Persists laser line probe profiles per numeric serial number: reads are filtered by model, while
 * save, update and delete each take a whole profile.
 */
using System.Collections.Generic;

namespace GarroDex.Server.ProbeManagement
{
   
    internal interface ILaserLineProfilesRepository
    {
        IEnumerable<LaserLineProbeProfile> GetProfiles(long serialNumber, LaserLineProbeModel model);
        void SaveProfile(long serialNumber, LaserLineProbeProfile profile);
        void UpdateProfile(long serialNumber, LaserLineProbeProfile profile);
        void DeleteProfile(long serialNumber, LaserLineProbeProfile profile);
    }
    
}
