/*
 * Loads and saves GarroDex instances through the injected storage, keyed by each instance's serial
 * number; loading passes null as the second argument.
 */
namespace GarroDex.Server.ProbeManagement
{
    internal sealed class GarroDexRepository : IGarroDexRepository
    {
        private readonly IStorage<GarroDex> _storage;

        public GarroDexRepository(IStorage<GarroDex> storage)
        {
            _storage = storage;
        }

        public GarroDex GetGarroDex(string serialNumber)
        {
            return _storage.Load(serialNumber, null);
        }

        public void SaveGarroDex(GarroDex garroDex)
        {
            _storage.Store(garroDex.SerialNumber, garroDex);
        }
    }
}
