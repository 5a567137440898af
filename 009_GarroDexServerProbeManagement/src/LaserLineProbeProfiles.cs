using System.Collections.Generic;
using System.Linq;

namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// All stored profiles of one laser line probe, keyed by the probe's serial number.
    /// </summary>
    internal class LaserLineProbeProfiles
    {
        private readonly List<LaserLineProbeProfile> _profiles = new List<LaserLineProbeProfile>();

        public LaserLineProbeProfiles(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public IEnumerable<LaserLineProbeProfile> Profiles => _profiles.AsEnumerable();

        /// <summary>
        /// Keeps the profile's Id as it is; the repository gives new profiles their id.
        /// </summary>
        public void AddProfile(LaserLineProbeProfile profile)
        {
            _profiles.Add(profile);
        }

        public bool RemoveProfile(long id)
        {
            return _profiles.RemoveAll(x => x.Id == id) > 0;
        }
    }
}
