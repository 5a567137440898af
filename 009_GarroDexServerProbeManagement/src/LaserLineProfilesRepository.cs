using System.Collections.Generic;
using System.Linq;

namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// Keeps each laser line probe's profiles in one stored record, keyed by the probe serial
    /// number. Every write loads the record, changes it and stores it whole.
    /// </summary>
    internal sealed class LaserLineProfilesRepository : ILaserLineProfilesRepository
    {
        private readonly IStorage<LaserLineProbeProfiles> _storage;

        public LaserLineProfilesRepository(IStorage<LaserLineProbeProfiles> storage)
        {
            _storage = storage;
        }

        public IEnumerable<LaserLineProbeProfile> GetProfiles(long serialNumber, LaserLineProbeModel model)
        {
            return Load(serialNumber).Profiles.Where(x => x.Model == model).ToList();
        }

        /// <summary>
        /// The new profile gets the id one past the highest stored one, or 0 for the first.
        /// </summary>
        public void SaveProfile(long serialNumber, LaserLineProbeProfile profile)
        {
            var profiles = Load(serialNumber);
            profile.Id = profiles.Profiles.Any() ? profiles.Profiles.Max(x => x.Id) + 1 : 0;
            profiles.AddProfile(profile);
            _storage.Store(profiles.Id, profiles);
        }

        public void UpdateProfile(long serialNumber, LaserLineProbeProfile profile)
        {
            var profiles = Load(serialNumber);
            profiles.RemoveProfile(profile.Id);
            profiles.AddProfile(profile);
            _storage.Store(profiles.Id, profiles);
        }

        public void DeleteProfile(long serialNumber, LaserLineProbeProfile profile)
        {
            var profiles = Load(serialNumber);
            profiles.RemoveProfile(profile.Id);
            _storage.Store(profiles.Id, profiles);
        }

        private LaserLineProbeProfiles Load(long serialNumber)
        {
            var id = serialNumber.ToString();
            return _storage.Load(id) ?? new LaserLineProbeProfiles(id);
        }
    }
}
