using System.Collections.Generic;
using System.Threading.Tasks;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Loads probes from database and store them locally. Then support search functions, and provides details
    /// to all probes insisde the query.
    /// </summary>
    public interface IProbesManager
    {
        /// <summary>
        /// Load or create connection to database and return the list of probes.
        /// </summary>
        Task<IEnumerable<ProbeBaseModel>> GetProbeList();

        /// <summary>
        /// Delete all data insisde the table stored in database and clear current local data list.
        /// </summary>
        Task ClearProbesList();

        /// <summary>
        /// Returns the currently active probe.
        /// </summary>
        Task<ProbeModel> GetActiveProbe();

        /// <summary>
        /// Returns the currently active laser line probe.
        /// </summary>
        Task<LaserLineProbeBaseModel> GetActiveLlp();

        /// <summary>
        /// Adds new probe to the local data list (support duplicated with no second entry) and database.
        /// </summary>
        /// <param name="probe">Probe to add and store in local list and database.</param>
        Task<bool> AddNewProbe(ProbeBaseModel probe);

        /// <summary>
        /// Modifies local probe info and persit changes in the database. Properties to update: name, serial number and is favorite
        /// </summary>
        /// <param name="probe">Probe to update and store information in local list and database.</param>
        Task<bool> UpdateProbe(ProbeBaseModel probe);

        /// <summary>
        /// Removes probe from local list and from database. Probe is not deleted, just inactive to avoid problems in database.
        /// </summary>
        /// <param name="probeId">Value to set active=false if this probe exists in local list and update favorite flag.</param>
        /// <param name="probeName">Value to set active=false if this probe exists in local list and update favorite flag.</param>
        /// <param name="serialNumber">Value to set active=false if this probe exists in local list and update favorite flag.</param>
        /// <param name="probeType">Value to set active=false if this probe exists in local list and update favorite flag.</param>
        Task<bool> RemoveProbe(int? probeId, string probeName, string serialNumber, ProbeType probeType);

        /// <summary>
        /// Set it in database as last probe and set as selected in the local list.
        /// </summary>
        /// <param name="probeToSet">Probe to set as selected</param>
        Task<bool> SetAsCurrentProbe(ProbeBaseModel probeToSet);

        /// <summary>
        /// Updates IsFavorite flag of an probe.
        /// </summary>
        /// <param name="probeId">Will pass it to the probes list, if this criterea is not found, search will continue with next criterea.</param>
        /// <param name="probeName">Will pass it to the probes list, if this criterea is not found, search will continue with next criterea.</param>
        /// <param name="isFavorite">Wanted IsFavorite value.</param>
        Task<bool> UpdateFavoriteProbe(int? probeId, string probeName, bool isFavorite);

        /// <summary>
        /// Changes the probe button configuration, if it will behave like an iProbe on a hard probe mode.
        /// </summary>
        /// <param name="probeToChange">Probe to change its iProbe capability on the hard probe mode.</param>
        /// <param name="isOnHardProbeMode">To enable reset positional functionality with IProbe buttons on hard probe mode.</param>
        Task<bool> UpdateIsIprobeOnHardProbeMode(ProbeBaseModel probeToChange, bool isOnHardProbeMode);

        /// <summary>
        /// Support probes well known serial numbers, if the device is already loaded and camera is available and aligned
        /// to match the string list supported and saved in database.
        /// </summary>
        /// <param name="probesSerialNumberList">Serial Number list to detect manual.</param>
        Task<string> TryToDetectProbe(IEnumerable<string> probesSerialNumberList);

        /// <summary>
        /// Saves probe state to the db.
        /// </summary>
        Task<bool> SaveProbeState();

        /// <summary>
        /// Returns probe compensation log for device and probe
        /// </summary>
        /// <param name="deviceSerialNumber">Device serial number.</param>
        /// <param name="probeId">Probe identifier.</param>
        Task<IProbeCompensation[]> GetProbeCompensationLog(string deviceSerialNumber, int probeId);

        /// <summary>
        /// Set a compensation as active
        /// </summary>
        /// <param name="deviceSerialNumber">Device serial number.</param>
        /// <param name="probeId">Id of the probe to set compensation for</param>
        /// <param name="probeCompensation">Compensation to set active</param>
        Task<bool> SetProbeCompensationActive(string deviceSerialNumber, int probeId, IProbeCompensation probeCompensation);

        /// <summary>
        /// Delete the probe compensation from the GarroDex's Database
        /// </summary>
        /// <param name="deviceSerialNumber">Device serial number.</param>
        /// <param name="probeId">Id of the probe to delete the compensation for</param>
        /// <param name="probeCompensation">Compensation to delete</param>
        Task<bool> DeleteProbeCompensation(string deviceSerialNumber, int probeId, IProbeCompensation probeCompensation);
    }
}
