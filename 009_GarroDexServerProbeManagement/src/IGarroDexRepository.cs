namespace GarroDex.Server.ProbeManagement
{

    /// <summary>
    /// Loads and saves GarroDex records keyed by their serial number.
    /// </summary>
    internal interface IGarroDexRepository
    {
        GarroDex GetGarroDex(string serialNumber);
        void SaveGarroDex(GarroDex garroDex);
    }

}
