/*
 * Adapts the arm's probe SDK to presentation models. It reads the stored probe list and
 * compensation log, converts SDK probe objects into ProbeModel and laser-line models, and writes
 * edits, activation, mode switches and deletions back to the device. Before any device work, each
 * public operation except SaveProbeState checks that a device is loaded and connected; RemoveProbe
 * does this check only after its id check. Most SDK calls go through
 * AsyncTaskHelper.ExecuteTaskWithTimeOut, whose bool result tells whether the call completed and
 * whose callback delivers the SDK's return value. Failures come back either as false or as a
 * logged exception carrying a localized resource message. Both conversion helpers are shared by
 * the list and active-probe reads, and each also loads the probe's compensation log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using GarroDex.Interfaces;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Helpers;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using Serilog;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Stateless apart from its injected collaborators, so every call reads the device and probe
    /// list fresh; no probe list is cached between calls, and each update re-reads the list to find
    /// the SDK object it must change.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ProbesManager : IProbesManager
    {
        private readonly IDeviceManager _deviceManager;
        private readonly IFileManager _fileManager;
        /// <summary>
        /// Probe-list accessor built by the factory in the constructor; every list read, add,
        /// delete and favorite change for the current device serial goes through it.
        /// </summary>
        private readonly IProbesList _probeListManager;
        /// <summary>
        /// Compensation-log accessor built by the factory; used both by the public log methods and
        /// by the conversion helpers to fill LatestCalibrations.
        /// </summary>
        private readonly IProbeCompensationLog _compensationLogManager;
        private readonly ILogger _logger;

        /// <summary>
        /// The factory is used only here to create the two SDK accessors, so one ProbesManager
        /// keeps the same list and log instances for its whole lifetime.
        /// </summary>
        public ProbesManager(IDeviceManager deviceManager, IFileManager fileManager, GarroDexInterfaceFactory garroDexInterfaceFactory)
        {
            _fileManager = fileManager;
            _deviceManager = deviceManager;
            _probeListManager = garroDexInterfaceFactory.CreateIProbesList();
            _compensationLogManager = garroDexInterfaceFactory.CreateIProbeCompensationLog();
            // The logger is scoped to this class so error entries can be traced back to probe
            // operations.
            _logger = Log.ForContext<ProbesManager>();
        }

        /// <summary>
        /// Builds the list shown to the user in a fixed group order: hard probes, then iProbes,
        /// then trigger probes, then sensor probes, then laser-line probes, each group sorted by
        /// name. A failed or timed-out list read returns an empty list rather than throwing, so
        /// callers cannot tell "no probes" from "read failed".
        /// </summary>
        public async Task<IEnumerable<ProbeBaseModel>> GetProbeList()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            // Based on a CS technical seminar review, the call to the SDk must be done before we ask to probe list in all cases
            await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
             {
                 // The completion flag of this call is not checked, so a timeout here does not
                 // stop the list read that follows.
                 _deviceManager.Device.IsLaserLineProbeConnected();
                 _deviceManager.Device.IsIProbeEnabled();
             }, 15000);

            List<ProbeBaseModel> returnProbeList = new();
            ProbesList probesList = default;
            // probesList is only assigned through the callback, so it is read below only when the
            // helper reports success; on failure the method returns before touching the default
            // value.
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.GetProbesList(_deviceManager.DeviceSerialNumber), taskResult => { probesList = taskResult; }, 15000))
            {
                return returnProbeList;
            }

            // Laser-line probes are copied into a List so they can be sorted with List.Sort; the
            // other four groups are sorted in place inside the SDK arrays.
            List<ILaserLineProbe> llpList = new();
            llpList.AddRange(probesList.LaserLineProbes);
            // Ordinal comparison sorts by character code, so uppercase names come before lowercase
            // ones: "Zeta" sorts ahead of "alpha".
            Array.Sort(probesList.GeneralProbes, (x, y) => string.Compare(x.ProbeName, y.ProbeName, StringComparison.Ordinal));
            Array.Sort(probesList.IntelligentProbes, (x, y) => string.Compare(x.ProbeName, y.ProbeName, StringComparison.Ordinal));
            Array.Sort(probesList.SensorProbes, (x, y) => string.Compare(x.ProbeName, y.ProbeName, StringComparison.Ordinal));
            Array.Sort(probesList.TouchProbes, (x, y) => string.Compare(x.ProbeName, y.ProbeName, StringComparison.Ordinal));
            llpList.Sort(new Comparison<ILaserLineProbe>((x, y) => string.Compare(x.ProbeName, y.ProbeName, StringComparison.Ordinal)));

            // Each group is filtered by model as well as by its array, so an entry in
            // GeneralProbes whose model is not HardProbe is left out of the result.
            foreach (var iprobe in probesList.GeneralProbes)
            {
                if (iprobe != null && iprobe.ProbeModel == VelnonorProbeModel.HardProbe)
                {
                    var newProbe = await ConvertIProbeToProbeBaseModel(iprobe);
                    returnProbeList.Add(newProbe);
                }
            }

            foreach (var iprobe in probesList.IntelligentProbes)
            {
                if (iprobe != null && iprobe.ProbeModel == VelnonorProbeModel.IProbe)
                {
                    var newProbe = await ConvertIProbeToProbeBaseModel(iprobe);
                    returnProbeList.Add(newProbe);
                }
            }

            // Touch and sensor arrays were sorted separately, so Concat yields all sorted trigger
            // probes first and then all sorted sensor probes, not one merged ordering.
            foreach (var iprobe in probesList.TouchProbes.Concat(probesList.SensorProbes))
            {
                if (iprobe != null)
                {
                    // Only trigger and sensor models pass; any other model found in these two
                    // arrays is skipped.
                    if (iprobe.ProbeModel != VelnonorProbeModel.SensorProbe && iprobe.ProbeModel != VelnonorProbeModel.TriggerProbe) continue;
                    var newProbe = await ConvertIProbeToProbeBaseModel(iprobe);
                    returnProbeList.Add(newProbe);
                }
            }

            foreach (var llpProbe in llpList)
            {
                if (llpProbe != null)
                {
                    // Each conversion awaits a compensation-log read, so the list takes longer for
                    // every probe it holds.
                    var newProbe = await ConvertILaserLineProbeToLaserLineProbeBaseModel(llpProbe);
                    returnProbeList.Add(newProbe);
                }
            }

            return returnProbeList;
        }

        /// <summary>
        /// Clears the device's stored probe file. The method returns only when the call completed
        /// and the device reported true; a timeout and a false result both end in the same logged
        /// exception.
        /// </summary>
        public async Task ClearProbesList()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            bool taskResult = false;
            if (await AsyncTaskHelper.ExecuteTaskWithTimeOut(
                    () => _deviceManager.Device.ClearProbesFile(),
                    result => taskResult = result,
                    15000) && taskResult) return;
            _logger.Error("An error occurred while clearing the probes list.");
            throw new Exception(Resources.ProbesManager_ErrorOnClearProbesList);
        }

        /// <summary>
        /// Reads the probe the device currently has active and converts it. A timeout or a null
        /// probe throws, so callers always get a model or an exception.
        /// </summary>
        public async Task<ProbeModel> GetActiveProbe()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            IProbe? activeProbe = null;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.GetProbe(), result => activeProbe = result, 15000) || activeProbe == null)
            {
                _logger.Error("An error occurred while loading the active probe.");
                throw new Exception(Resources.ProbeManager_ErrorOnGetActiveProbe);
            }

            return await ConvertIProbeToProbeBaseModel(activeProbe);
        }

        /// <summary>
        /// Like GetActiveProbe but for the laser-line probe, with one more check: a returned LLP
        /// that reports IsConnected false is treated as an error instead of being converted.
        /// </summary>
        public async Task<LaserLineProbeBaseModel> GetActiveLlp()
        {
            ValidateIfDeviceIsLoadedAndConnected();
            ILaserLineProbe? activeLlp = null;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.GetLaserLineProbe(), result => activeLlp = result, 15000) || activeLlp == null)
            {
                _logger.Error("An error occurred while loading the active LLP.");
                throw new Exception(Resources.ProbeManager_ErrorOnGetActiveLlp);
            }

            if (!activeLlp.IsConnected)
            {
                _logger.Error("No LLP is connected to the device.");
                throw new Exception(Resources.ProbeManager_NoLlpConnected);
            }

            return await ConvertILaserLineProbeToLaserLineProbeBaseModel(activeLlp);
        }

        /// <summary>
        /// Only hard probes can be added; any other type, or a hard-probe type that is not a
        /// ProbeModel instance, leaves the id at -1 and returns false. The custom image is copied
        /// first so the stored entry gets the copied file path rather than the user's source path.
        /// </summary>
        public async Task<bool> AddNewProbe(ProbeBaseModel newProbe)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            int newProbeId = -1;
            if (newProbe.Type == ProbeType.HardProbe)
            {
                if (newProbe is ProbeModel newProbeModel)
                {
                    await SaveCustomImage(newProbeModel);
                    // newProbeId stays -1 if the call times out, so a timeout and an SDK-reported
                    // negative id both fall through to the false return.
                    await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.AddProbeToList(_deviceManager.DeviceSerialNumber, newProbeModel.Name, newProbeModel.ProbeDiameter, 0d, false, newProbeModel.CustomImageId),
                        taskResult => newProbeId = taskResult, 15000);
                }
            }
            else
            {
                newProbeId = -1;
            }

            // On success the model takes the id assigned by the list and its current name becomes
            // the baseline OriginalName, which SaveCustomImage later uses to build image file
            // names.
            if (newProbeId < 0) return false;
            newProbe.ProbeId = newProbeId;
            newProbe.OriginalName = newProbe.Name;
            return true;
        }

        /// <summary>
        /// Applies edits to a probe by type. Connected or active probes are written to the device
        /// with SetProbe and then SaveProbe; other probes only get their favorite flag updated in
        /// the list. Each branch ends with a true operationResult or throws, so the method returns
        /// true or throws.
        /// </summary>
        public async Task<bool> UpdateProbe(ProbeBaseModel probeToUpdate)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            // The image is saved before the switch for every type, so a failure in the device
            // update that follows still leaves the copied image and the changed CustomImageId on
            // the model.
            await SaveCustomImage(probeToUpdate);
            bool operationResult = false;
            switch (probeToUpdate.Type)
            {
                case ProbeType.LaserLineV1:
                case ProbeType.LaserLineV2:
                case ProbeType.LaserLineV3:
                case ProbeType.LaserLineV4:
                case ProbeType.LaserLineV5:
                case ProbeType.LaserLineV6:
                case ProbeType.LaserLineV6Color:
                case ProbeType.LaserLineV6SD:
                case ProbeType.LaserLineV6DS:
                case ProbeType.LaserLineV7R:
                case ProbeType.LaserLineV7P:
                case ProbeType.LaserLineV7S:
                case ProbeType.LaserLineV7E:
                    // An active LLP is saved as it is on the device; its edits are assumed to be
                    // on the device already, since nothing from the model is sent here.
                    if (probeToUpdate.IsProbeActive)
                    {
                        _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.SaveProbe(), taskResult => operationResult = taskResult, 15000);
                    }
                    else
                    {
                        // Without a ProbeId no favorite update is attempted, operationResult stays
                        // false, and the branch throws below.
                        if (probeToUpdate.ProbeId.HasValue)
                            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.UpdateFavoriteProbe(probeToUpdate.ProbeId.Value, probeToUpdate.IsMyProbe), taskResult => operationResult = taskResult, 15000);
                    }

                    if (operationResult) break;
                    _logger.Error($"An error occurred while saving probe {probeToUpdate.Type} changes.");
                    throw new Exception(Resources.ProbeManager_ErrorOnUpdateProbe);

                case ProbeType.TriggerProbe:
                case ProbeType.SensorProbe:
                    // Direct cast: a model of these types that is not a ProbeModel throws
                    // InvalidCastException here.
                    var currentTouchProbe = (ProbeModel)probeToUpdate;
                    if (currentTouchProbe.IsConnected)
                    {
                        // The iProbe-mode and serial checks apply to sensor probes always and to
                        // trigger probes only on iProbe-capable devices; a trigger probe on a
                        // device without that capability skips straight to the list update.
                        if (probeToUpdate.Type != ProbeType.TriggerProbe || _deviceManager.Device.IsIProbeCapable)
                        {
                            bool isIprobeModeEnable = false;
                            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.IsIProbeEnabled(), taskResult => isIprobeModeEnable = taskResult, 15000);

                            if (!isIprobeModeEnable) throw new Exception(Resources.ProbeManager_ErrorOnUpdateProbeNoProbeIsConnected);
                            // The device's current probe must carry this model's serial, so edits
                            // to a connected probe are only pushed when that exact probe is the
                            // one attached.
                            if (!_deviceManager.Device.GetProbe().ProbeSerialNumber.Equals(currentTouchProbe.SerialNumber)) throw new Exception(Resources.ProbeManager_ErrorOnUpdateProbeNoProbeIsConnected);
                        }

                        // The list is read again to get the live SDK object for this id; the model
                        // values are copied onto it, and that object is what SetProbe receives.
                        ProbesList probesList = default;
                        if (await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.GetProbesList(_deviceManager.DeviceSerialNumber), taskResult => probesList = taskResult, 15000))
                        {
                            var probe = currentTouchProbe.Type == ProbeType.SensorProbe
                                ? probesList.SensorProbes.FirstOrDefault(x => x.GetID == currentTouchProbe.ProbeId)
                                : probesList.TouchProbes.FirstOrDefault(x => x.GetID == currentTouchProbe.ProbeId);
                            if (probe != null)
                            {
                                probe.Diameter = currentTouchProbe.ProbeDiameter;
                                // On a device without iProbe capability a trigger probe always has
                                // its auxiliary switch forced on, whatever the user chose;
                                // otherwise the model's switch choice is copied.
                                if (probeToUpdate.Type == ProbeType.TriggerProbe && !_deviceManager.Device.IsIProbeCapable)
                                {
                                    probe.AuxiliarySwitch = true;
                                    probe.DebounceTime = currentTouchProbe.AuxiliarySwitchDeBounceTime;
                                    probe.MinimumAssertTime = currentTouchProbe.AuxiliarySwitchMinimumAssertTime;
                                }
                                else
                                {
                                    probe.AuxiliarySwitch = currentTouchProbe.AuxiliarySwitchModeEnable;
                                    probe.DebounceTime = currentTouchProbe.AuxiliarySwitchDeBounceTime;
                                    probe.MinimumAssertTime = currentTouchProbe.AuxiliarySwitchMinimumAssertTime;
                                }

                                _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.SetProbe(probe), taskResult => operationResult = taskResult, 15000);
                                // SaveProbe runs only after SetProbe succeeds, so operationResult
                                // reflects the first call that failed; if the probe id is not
                                // found in the list it stays false and the branch throws.
                                if (operationResult) _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.SaveProbe(), taskResult => operationResult = taskResult, 15000);
                            }
                        }
                    }
                    else
                    {
                        // A disconnected touch or sensor probe only gets its favorite flag
                        // updated; diameter and switch edits on it are not sent anywhere.
                        if (currentTouchProbe.ProbeId.HasValue)
                            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.UpdateFavoriteProbe(currentTouchProbe.ProbeId.Value, currentTouchProbe.IsMyProbe), taskResult => operationResult = taskResult, 15000);
                    }

                    if (operationResult) break;
                    _logger.Error($"An error occurred while saving probe {probeToUpdate.Type} changes.");
                    throw new Exception(Resources.ProbeManager_ErrorOnUpdateProbe);

                case ProbeType.IntelligentProbe:
                case ProbeType.SmrIntelligentProbe:
                    var currentIProbe = (ProbeModel)probeToUpdate;
                    // Only a connected, customizable iProbe gets name and diameter written to the
                    // device; a non-customizable or disconnected one gets the favorite-flag update
                    // only.
                    if (currentIProbe.IsConnected && currentIProbe.IsCustomizableIProbe)
                    {
                        bool isIprobeModeEnable = false;
                        _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.IsIProbeEnabled(), taskResult => isIprobeModeEnable = taskResult, 15000);
                        // iProbe mode must be on and the attached probe's serial must match, or
                        // the edit is refused with the "no probe connected" message.
                        if (!isIprobeModeEnable) throw new Exception(Resources.ProbeManager_ErrorOnUpdateProbeNoProbeIsConnected);
                        if (!_deviceManager.Device.GetProbe().ProbeSerialNumber.Equals(currentIProbe.SerialNumber)) throw new Exception(Resources.ProbeManager_ErrorOnUpdateProbeNoProbeIsConnected);

                        ProbesList probesList = default;
                        if (await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.GetProbesList(_deviceManager.DeviceSerialNumber), taskResult => probesList = taskResult, 15000))
                        {
                            var probe = probesList.IntelligentProbes.FirstOrDefault(x => x.GetID == currentIProbe.ProbeId);
                            if (probe != null)
                            {
                                if (currentIProbe.IsCustomizableIProbe)
                                {
                                    probe.ProbeName = currentIProbe.Name;
                                    probe.Diameter = currentIProbe.ProbeDiameter;
                                }

                                _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.SetProbe(probe), taskResult => operationResult = taskResult, 15000);
                                if (operationResult) _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.SaveProbe(), taskResult => operationResult = taskResult, 15000);
                            }
                        }
                    }
                    else
                    {
                        if (currentIProbe.ProbeId.HasValue)
                            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.UpdateFavoriteProbe(currentIProbe.ProbeId.Value, currentIProbe.IsMyProbe), taskResult => operationResult = taskResult, 15000);
                    }

                    if (operationResult) break;
                    _logger.Error($"An error occurred while saving probe {probeToUpdate.Type} changes.");
                    throw new Exception(Resources.ProbeManager_ErrorOnUpdateProbe);

                default:
                    // The default branch covers hard probes and any type not listed above, and
                    // casts to ProbeModel.
                    var currentHardProbe = (ProbeModel)probeToUpdate;

                    // if the hard probe is editable (not from standard probe file) and the probe is active
                    // then we need to update the probe set on device (diameter may change)
                    if (currentHardProbe.IsEditable && currentHardProbe.IsProbeActive)
                    {
                        ProbesList probesList = default;
                        if (await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.GetProbesList(_deviceManager.DeviceSerialNumber), taskResult => probesList = taskResult, 15000))
                        {
                            var probe = probesList.GeneralProbes.FirstOrDefault(x => x.GetID == currentHardProbe.ProbeId);
                            if (probe != null)
                            {
                                probe.ProbeName = currentHardProbe.Name;
                                probe.Diameter = currentHardProbe.ProbeDiameter;
                                _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.SetProbe(probe), taskResult => operationResult = taskResult, 15000);
                                if (operationResult) _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.SaveProbe(), taskResult => operationResult = taskResult, 15000);
                            }
                        }
                    }
                    else // otherwise we need to update only the favorite/standard probes list
                    {
                        // Non-editable or inactive hard probes skip the device step, so only the
                        // favorite update below decides the result.
                        operationResult = true;
                    }

                    if (operationResult)
                    { // if it was a success then we update the favorite file if needed
                        // The favorite update always runs after a successful device step. Example:
                        // editable active probe with ProbeId 5 whose SetProbe and SaveProbe both
                        // succeed; operationResult is reset to false, and the favorite call's
                        // result alone decides success. With no ProbeId it stays false and the
                        // method throws.
                        operationResult = false;
                        if (currentHardProbe.ProbeId.HasValue)
                            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.UpdateFavoriteProbe(currentHardProbe.ProbeId.Value, currentHardProbe.IsMyProbe), taskResult => operationResult = taskResult, 15000);
                    }

                    if (operationResult) break;
                    _logger.Error($"An error occurred while saving probe {probeToUpdate.Type} changes.");
                    throw new Exception(Resources.ProbeManager_ErrorOnUpdateProbe);
            }

            // The saved name becomes the new baseline, so a rename is no longer seen as pending
            // after a successful update.
            probeToUpdate.OriginalName = probeToUpdate.Name;
            return true;
        }

        /// <summary>
        /// A null id returns false before the device check, so this call cannot throw the
        /// not-loaded or disconnected exception. The deletion itself uses only the device serial
        /// and the id.
        /// </summary>
        public async Task<bool> RemoveProbe(int? probeId, string probeName, string probeSerialNumber, ProbeType probeType)
        {
            if (!probeId.HasValue) return false;
            ValidateIfDeviceIsLoadedAndConnected();
            bool operationResult = false;
            // True only when the call completed and the SDK reported success.
            return (await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.DeleteProbeFromList(_deviceManager.DeviceSerialNumber, probeId.Value), taskResult => operationResult = taskResult, 15000)) && operationResult;
        }

        /// <summary>
        /// Makes a probe the device's current probe. ProbeModel instances take the contact-probe
        /// path, and any other model is treated as a laser-line probe. Returns false when the list
        /// cannot be read or no entry matches the id, and throws for specific connection problems.
        /// </summary>
        public async Task<bool> SetAsCurrentProbe(ProbeBaseModel probeToSet)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            // The device check runs before this null check, so a null argument with no device
            // connected throws instead of returning false.
            if (probeToSet == null) return false;
            ProbesList probesList = default;
            if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.GetProbesList(_deviceManager.DeviceSerialNumber), taskResult => probesList = taskResult, 15000)) return false;

            // Hard, SMR, SMR iprobe and iProbe
            if (probeToSet is ProbeModel)
            {
                IProbe? probe = null;
                // Types not listed here, such as laser-line types on a ProbeModel, leave probe
                // null and fall through to the final false.
                switch (probeToSet.Type)
                {
                    case ProbeType.HardProbe:
                        probe = probesList.GeneralProbes.FirstOrDefault(x => x.GetID == probeToSet.ProbeId);
                        break;
                    case ProbeType.TriggerProbe:
                        probe = probesList.TouchProbes.FirstOrDefault(x => x.GetID == probeToSet.ProbeId);
                        break;
                    case ProbeType.SensorProbe:
                        probe = probesList.SensorProbes.FirstOrDefault(x => x.GetID == probeToSet.ProbeId);
                        break;
                    case ProbeType.IntelligentProbe:
                    case ProbeType.SmrIntelligentProbe:
                        probe = probesList.IntelligentProbes.FirstOrDefault(x => x.GetID == probeToSet.ProbeId);
                        break;
                }

                if (probe != null)
                {
                    // On these arm models a non-hard probe must report IsConnected before
                    // activation is attempted; other arm models skip this check.
                    if (_deviceManager.Device.ArmModel == GarroDexModel.EdgeArm ||
                        _deviceManager.Device.ArmModel == GarroDexModel.EdgeArm8 ||
                        _deviceManager.Device.ArmModel == GarroDexModel.QuantumMxEdge ||
                        _deviceManager.Device.ArmModel == GarroDexModel.QuantumMxEdge8 ||
                        _deviceManager.Device.ArmModel == GarroDexModel.ScanArm)
                    {
                        if (probeToSet.Type != ProbeType.HardProbe && !probe.IsConnected) throw new Exception(Resources.ProbeManager_IProbeIsNotConnected);
                    }

                    bool result = false;
                    var enableLaserLineProbeOnFailure = false;

                    // When an LLP is connected (value 1), it is disabled first; the callback flag
                    // is true only if that disable succeeded, and it records that the LLP must be
                    // re-enabled should activation fail.
                    _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut((() => _deviceManager.Device.IsLaserLineProbeConnected() == 1 && _deviceManager.Device.EnableLaserLineProbe(false)), taskResult => enableLaserLineProbeOnFailure = taskResult, 15000);
                    _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() =>
                    {
                        try
                        {
                            // Hardware with the MotionCompositeCommand bit set activates by seat;
                            // other hardware is sent the full probe object through SetProbe.
                            return ((_deviceManager.HardwareSupportLevel & HardwareSupportLevel.MotionCompositeCommand) == HardwareSupportLevel.MotionCompositeCommand) ? _deviceManager.Device.SetActiveProbe(probe.Seat) : _deviceManager.Device.SetProbe(probe);
                        }
                        catch (ArgumentException e)
                        {
                            // An ArgumentException from the SDK counts as a normal failure and is
                            // logged at information level, so the failure handling below still
                            // runs.
                            _logger.Information($"Probe cannot be set: {e.Message}");
                            return false;
                        }
                    }, taskResult => result = taskResult, 15000);

                    if (result == false)
                    {
                        // Only a failed activation re-enables the LLP; after success it stays
                        // disabled because the contact probe is now active.
                        if (enableLaserLineProbeOnFailure)
                        {
                            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableLaserLineProbe(true));
                        }

                        // For non-hard probes the failure is explained by reading the attached
                        // probe: none attached, or another serial attached, each throws a
                        // type-specific message. If the matching probe is attached, the method
                        // returns false without an exception.
                        if (probeToSet.Type != ProbeType.HardProbe)
                        {
                            IProbe? activeIprobe = null;
                            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.GetProbe(), taskResult => activeIprobe = taskResult, 15000);
                            if (activeIprobe == null)
                            {
                                _logger.Error("No iProbe is connected to the device.");
                                throw new Exception(Resources.ProbeManager_NoIProbeConnected);
                            }

                            if (!activeIprobe.ProbeSerialNumber.Equals(probeToSet.SerialNumber))
                            {
                                var errorMsg = string.Empty;
                                switch (probeToSet.Type)
                                {
                                    case ProbeType.TriggerProbe:
                                        errorMsg = Resources.ProbeManager_TouchProbeIsNotConnected;
                                        break;
                                    case ProbeType.SensorProbe:
                                        errorMsg = Resources.ProbeManager_SensorProbeIsNotConnected;
                                        break;
                                    case ProbeType.IntelligentProbe:
                                    case ProbeType.SmrIntelligentProbe:
                                        errorMsg = Resources.ProbeManager_IProbeIsNotConnected;
                                        break;
                                }

                                _logger.Error("The iProbe is not connected.");
                                throw new Exception(errorMsg);
                            }
                        }
                    }
                    return result;
                }
            }
            else // LLP
            {
                // The connection check returns an int: -1 means an error, 0 means no LLP, anything
                // else counts as connected. The initial -1 makes a timed-out call count as an
                // error too.
                int isLlpConnected = -1;
                _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.IsLaserLineProbeConnected(), taskResult => isLlpConnected = taskResult, 15000);
                if (isLlpConnected == -1)
                {
                    _logger.Error("An error occurred while executing an LLP operation.");
                    throw new Exception(Resources.ProbeManager_LlpErrorExecutingOperation);
                }

                if (isLlpConnected == 0)
                {
                    _logger.Error("No LLP is connected to the device.");
                    throw new Exception(Resources.ProbeManager_NoLlpConnected);
                }

                var llpProbe = probesList.LaserLineProbes.FirstOrDefault(x => x.GetID == probeToSet.ProbeId);
                if (llpProbe != null)
                {
                    bool isLlpEnabled = false;
                    // Activation uses seat selection when the composite-command bit is set and a
                    // plain enable otherwise. This call gets a 30000 timeout, twice the value used
                    // elsewhere.
                    _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => ((_deviceManager.HardwareSupportLevel & HardwareSupportLevel.MotionCompositeCommand) != HardwareSupportLevel.MotionCompositeCommand) ? _deviceManager.Device.EnableLaserLineProbe(true) : _deviceManager.Device.SetActiveLaserLineProbe(llpProbe.Seat), taskResult => isLlpEnabled = taskResult, 30000);
                    return isLlpEnabled;
                }
            }

            return false;
        }

        /// <summary>
        /// probeName is not used; only the id and flag reach the list. The device check runs before
        /// the null-id check, so a missing id still requires a connected device.
        /// </summary>
        public async Task<bool> UpdateFavoriteProbe(int? probeId, string probeName, bool isFavorite)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            if (!probeId.HasValue) return false;
            bool operationResult = false;
            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.UpdateFavoriteProbe(probeId.Value, isFavorite), taskResult => operationResult = taskResult, 15000);
            return operationResult;
        }

        /// <summary>
        /// Switches an iProbe between normal and hard-probe mode. An active probe is changed on the
        /// device first and then in the stored list. If the list write fails after the device
        /// changed, the device is switched back.
        /// </summary>
        public async Task<bool> UpdateIsIprobeOnHardProbeMode(ProbeBaseModel probeModel, bool isOnHardProbeMode)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            if (probeModel is not ProbeModel probeToChange || !probeToChange.ProbeId.HasValue) return false;
            bool operationResult = false;

            // Only applies if the probe is active
            if (probeToChange.IsProbeActive)
            {
                // Hard-probe mode means iProbe mode off, hence the negation; a failed device
                // toggle returns false before the list is touched.
                _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableIProbe(!isOnHardProbeMode), taskResult => operationResult = taskResult, 15000);
                if (!operationResult) return false;
            }

            operationResult = false;
            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _probeListManager.UpdateIProbeAsHardProbe(probeToChange.ProbeId.Value, isOnHardProbeMode), taskResult => operationResult = taskResult, 15000);
            if (!operationResult && probeToChange.IsProbeActive)
            {
                // Rollback example: with isOnHardProbeMode true, iProbe mode was just disabled, so
                // EnableIProbe(true) turns it back on; the rollback's own result is ignored and
                // false is returned.
                _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableIProbe(isOnHardProbeMode), taskResult => operationResult = taskResult, 15000);
                return false;
            }

            return operationResult;
        }

        /// <summary>
        /// Detects the probe attached to an iProbe-capable device. Returns its serial if it is not
        /// in probesSerialNumberList, null if it is already known, and throws when no
        /// auto-detectable probe is attached. iProbe mode is turned on temporarily when needed.
        /// </summary>
        public async Task<string?> TryToDetectProbe(IEnumerable<string> probesSerialNumberList)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            if (!_deviceManager.Device.IsIProbeCapable)
            {
                _logger.Error("The device is not iProbe compatible.");
                throw new Exception(Resources.DeviceIsNotIprobeCapable);
            }

            bool wasIProbeModeEnabled = false;
            bool wasLlpDisable = false;
            IProbe? currentSelectProbe = null;

            bool isIprobeModeEnable = false;
            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.IsIProbeEnabled(), taskResult => isIprobeModeEnable = taskResult, 15000);
            // When iProbe mode is off, the current probe and the LLP state are captured first so
            // the error path below can restore them.
            if (!isIprobeModeEnable)
            {
                currentSelectProbe = _deviceManager.Device.GetProbe();
                int isllpModeEnable = 0;
                _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.IsLaserLineProbeEnabled(), taskResult => isllpModeEnable = taskResult, 15000);
                // wasLlpDisable is true when the LLP-enabled check returned 1 before iProbe mode
                // is switched on; it makes the error path re-enable the LLP.
                if (isllpModeEnable == 1) wasLlpDisable = true;
                if (!await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableIProbe(true), taskResult => wasIProbeModeEnabled = taskResult, 15000) || !wasIProbeModeEnabled)
                {
                    _logger.Error("An error occurred while detecting the attached probe.");
                    throw new Exception(Resources.DetectNewProbe_ErrorEnablingIprobeMode);
                }
            }

            var iProbe = _deviceManager.Device.GetProbe();
            string errorMsg;
            if (iProbe != null)
            {
                switch (iProbe.ProbeModel)
                {
                    case VelnonorProbeModel.TriggerProbe:
                    case VelnonorProbeModel.IProbe:
                    case VelnonorProbeModel.SensorProbe:
                        // Returning here, found or already known, skips the restore steps below,
                        // so the device stays in whatever mode detection left it in.
                        return !probesSerialNumberList.Contains(iProbe.ProbeSerialNumber) ? iProbe.ProbeSerialNumber : null;
                    default:
                        errorMsg = Resources.DetectNewProbe_NoAutoDetectableProbeAttached;
                        break;
                }
            }
            else
            {
                errorMsg = Resources.DetectNewProbe_NoAutoDetectableProbeAttached;
            }

            // The restore runs only when detection failed: re-enable the LLP and read it back, or
            // turn iProbe mode off and put back the previously selected probe; when nothing was
            // changed, the active probe is simply read again.
            if (wasLlpDisable)
            {
                _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableLaserLineProbe(true));
                _deviceManager.Device.GetLaserLineProbe();
            }
            else if (wasIProbeModeEnabled)
            {
                _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.EnableIProbe(false));
                _deviceManager.Device.SetProbe(currentSelectProbe);
            }
            else
            {
                _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.GetProbe());
            }

            _logger.Error(errorMsg);
            throw new Exception(errorMsg);
        }

        /// <summary>
        /// Persists the device's current probe state. With no device loaded there is nothing to
        /// save, so it reports true; a loaded but disconnected device reports false instead of
        /// throwing.
        /// </summary>
        public async Task<bool> SaveProbeState()
        {
            if (!_deviceManager.HasDeviceLoaded) return true;
            if (!_deviceManager.IsDeviceConnected) return false;
            var operationResult = false;
            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _deviceManager.Device.SaveProbe(), taskResult => operationResult = taskResult, 15000);
            return operationResult;
        }

        /// <summary>
        /// The deviceSerialNumber argument is not used; the log is read for the loaded device's
        /// serial number.
        /// </summary>
        public async Task<IProbeCompensation[]> GetProbeCompensationLog(string deviceSerialNumber, int probeId)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            IProbeCompensation[] operationResult = Array.Empty<IProbeCompensation>();
            if (await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _compensationLogManager.GetProbeCompensationLog(_deviceManager.DeviceSerialNumber, probeId), taskResult => operationResult = taskResult, 15000))
            {
                // There are some situations where the array may be returned with null values
                // Even the Sdk documentation mentions that the number of valid items is given
                return operationResult.Where(x => x is not null).ToArray();
            }
            // Reached only when the helper reports failure; a successful call always returns, even
            // with an empty array.
            _logger.Error("An error occurred while loading the probe compensation log.");
            throw new Exception(Resources.CompensationLog_ErrorOnLoadindData);
        }

        /// <summary>
        /// A completed call returns the SDK's bool, which may be false without an exception; only a
        /// failed or timed-out call throws. As with the log read, the loaded device's serial is
        /// used, not the argument.
        /// </summary>
        public async Task<bool> SetProbeCompensationActive(string deviceSerialNumber, int probeId, IProbeCompensation probeCompensation)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            var operationResult = false;
            if (await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _compensationLogManager.SetActiveCompensation(_deviceManager.DeviceSerialNumber, probeCompensation, probeId), taskResult => operationResult = taskResult, 15000))
            {
                return operationResult;
            }
            _logger.Error("An error occurred while setting new compensation.");
            throw new Exception(Resources.CompensationLog_ErrorOnSetNew);
        }

        /// <summary>
        /// Same contract as SetProbeCompensationActive: a completed call returns the SDK's result,
        /// and a failed or timed-out call throws.
        /// </summary>
        public async Task<bool> DeleteProbeCompensation(string deviceSerialNumber, int probeId, IProbeCompensation probeCompensation)
        {
            ValidateIfDeviceIsLoadedAndConnected();
            var operationResult = false;
            if (await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _compensationLogManager.DeleteProbeCompensation(_deviceManager.DeviceSerialNumber, probeCompensation, probeId), taskResult => operationResult = taskResult, 15000))
            {
                return operationResult;
            }
            _logger.Error("An error occurred while deleting compensation.");
            throw new Exception(Resources.CompensationLog_ErrorOnDelete);
        }

        /// <summary>
        /// Loaded is checked before connected, so with no device loaded the caller always gets the
        /// "no device loaded" message, never the disconnected one.
        /// </summary>
        private void ValidateIfDeviceIsLoadedAndConnected()
        {
            if (!_deviceManager.HasDeviceLoaded) throw new Exception(Resources.DeviceManager_NoDeviceLoaded);
            if (!_deviceManager.IsDeviceConnected) throw new Exception(Resources.DeviceManager_DeviceIsDisconnected);
        }

        /// <summary>
        /// Copies a newly chosen image into the probe list's default directory and points the model
        /// at the copy. It does nothing unless NewCustomImageLoaded is set, and it clears that flag
        /// afterwards so a second save does not copy again.
        /// </summary>
        private async Task SaveCustomImage(ProbeBaseModel probe)
        {
            if (probe.NewCustomImageLoaded)
            {
                var defaltImagesPath = _probeListManager.GetProbesListDefaultDirectory();
                if (string.IsNullOrEmpty(defaltImagesPath))
                {
                    _logger.Error("An error occurred while setting the custom image.");
                    throw new Exception(Resources.SaveCustomImage_ErrorTryingToUpdate);
                }

                // Probes with serial "0" (hard probes and the default sensor, as set by the
                // conversions) are named by OriginalName instead. Example: device serial "D1" and
                // a hard probe originally named "Ball3" give "D1.Ball3"; an iProbe with serial
                // "X9" gives "D1.X9".
                var fileName = $"{_deviceManager.DeviceSerialNumber}.{(probe.SerialNumber == "0" ? probe.OriginalName : probe.SerialNumber)}";
                string newFilePath = "";
                // No timeout is passed, so the helper's default applies; an empty path afterwards,
                // from a timeout or a failed copy, is treated as failure.
                await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _fileManager.CopyFile(probe.CustomImageId, defaltImagesPath, fileName), taskResult => newFilePath = taskResult);
                if (string.IsNullOrEmpty(newFilePath))
                {
                    _logger.Error("An error occurred while setting the custom image.");
                    throw new Exception(Resources.SaveCustomImage_ErrorTryingToUpdate);
                }

                // The model now holds the copied file's path, which AddNewProbe then stores with
                // the probe.
                probe.CustomImageId = newFilePath;
                probe.NewCustomImageLoaded = false;
            }
        }

        /// <summary>
        /// Maps an SDK laser-line probe to the presentation model for its version. V6 and all later
        /// variants share the V6 model and settings types. Any other model throws
        /// ArgumentOutOfRangeException, which also ends GetProbeList and GetActiveLlp with that
        /// exception.
        /// </summary>
        private async Task<LaserLineProbeBaseModel> ConvertILaserLineProbeToLaserLineProbeBaseModel(ILaserLineProbe llpProbe)
        {
            LaserLineProbeBaseModel newLlp;
            switch (llpProbe.ProbeModel)
            {
                case VelnonorLaserLineProbeModel.LaserLineProbeV1:
                    newLlp = SdkEntityMapper.Instance.Mapper.Map<LaserLineV1ProbeModel>(llpProbe);
                    newLlp.CustomSetting = SdkEntityMapper.Instance.Mapper.Map<LlpV1SettingModel>(llpProbe);
                    break;
                case VelnonorLaserLineProbeModel.LaserLineProbeV2:
                    newLlp = SdkEntityMapper.Instance.Mapper.Map<LaserLineV2ProbeModel>(llpProbe);
                    newLlp.CustomSetting = SdkEntityMapper.Instance.Mapper.Map<LlpV2SettingModel>(llpProbe);
                    break;
                case VelnonorLaserLineProbeModel.LaserLineProbeV3:
                    newLlp = SdkEntityMapper.Instance.Mapper.Map<LaserLineV3ProbeModel>(llpProbe);
                    newLlp.CustomSetting = SdkEntityMapper.Instance.Mapper.Map<LlpV3SettingModel>(llpProbe);
                    break;
                case VelnonorLaserLineProbeModel.LaserLineProbeV4:
                    newLlp = SdkEntityMapper.Instance.Mapper.Map<LaserLineV4ProbeModel>(llpProbe);
                    newLlp.CustomSetting = SdkEntityMapper.Instance.Mapper.Map<LlpV4SettingModel>(llpProbe);
                    break;
                case VelnonorLaserLineProbeModel.LaserLineProbeV5:
                    newLlp = SdkEntityMapper.Instance.Mapper.Map<LaserLineV5ProbeModel>(llpProbe);
                    newLlp.CustomSetting = SdkEntityMapper.Instance.Mapper.Map<LlpV5SettingModel>(llpProbe);
                    break;
                case VelnonorLaserLineProbeModel.LaserLineProbeV6:
                case VelnonorLaserLineProbeModel.LaserLineProbeV6Color:
                case VelnonorLaserLineProbeModel.LaserLineProbeV6SD:
                case VelnonorLaserLineProbeModel.LaserLineProbeV6DS:
                case VelnonorLaserLineProbeModel.LaserLineProbeV7R:
                case VelnonorLaserLineProbeModel.LaserLineProbeV7P:
                case VelnonorLaserLineProbeModel.LaserLineProbeV7S:
                case VelnonorLaserLineProbeModel.LaserLineProbeV7E:
                    newLlp = SdkEntityMapper.Instance.Mapper.Map<LaserLineV6ProbeModel>(llpProbe);
                    newLlp.CustomSetting = SdkEntityMapper.Instance.Mapper.Map<LlpV6SettingModel>(llpProbe);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Multi profile name and is custom
            newLlp.CustomSetting.OriginalName = Resources.LlpDefaultSettingName;
            // The mapped settings are always labeled with the default localized setting name and
            // marked custom, whatever the mapper produced.
            newLlp.CustomSetting.Name = Resources.LlpDefaultSettingName;
            newLlp.CustomSetting.IsCustomSetting = true;

            // Compenstation
            IProbeCompensation[]? llpCompensationList = null;
            // A failed or timed-out log read leaves the list null, so LatestCalibrations keeps its
            // default instead of the conversion failing.
            _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _compensationLogManager.GetProbeCompensationLog(_deviceManager.DeviceSerialNumber, llpProbe.GetID), taskResult => llpCompensationList = taskResult, 15000);
            if (llpCompensationList != null && llpCompensationList.Any())
            {
                // Keeps at most the six newest entries by date, newest first; for example, eight
                // log entries give the six most recent and drop the two oldest.
                newLlp.LatestCalibrations = llpCompensationList.OrderByDescending(x => x.ProbeCompensationDate).Take(6).Select(x => new ProbeCalibrationInfoModel
                {
                    IsActive = x.IsActiveCompensation,
                    IsCalibrated = x.IsCompensated,
                    Date = x.ProbeCompensationDate,
                    TwoSigma = x.TwoSigma,
                    Seat = x.Seat
                }).ToArray();
            }

            return newLlp;
        }

        /// <summary>
        /// Maps an SDK contact probe to ProbeModel. Hard, iProbe, trigger and sensor models each
        /// set their own editability, type and serial rules, and all four copy the active
        /// compensation and the six newest log entries. Any other model throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private async Task<ProbeModel> ConvertIProbeToProbeBaseModel(IProbe probe)
        {
            ProbeModel newProbe;
            switch (probe.ProbeModel)
            {
                case VelnonorProbeModel.HardProbe:
                    // Hard probes get serial "0", which SaveCustomImage reads as "name the image
                    // by OriginalName"; editability follows the SDK's read-only flag.
                    newProbe = new ProbeModel()
                    {
                        ProbeId = probe.GetID,
                        OriginalName = probe.ProbeName,
                        Name = probe.ProbeName,
                        ProbeDiameter = probe.Diameter,
                        Type = ProbeType.HardProbe,
                        ExpansionCoefficient = probe.ExpansionCoefficient,
                        CustomImageId = probe.CustomImageId,
                        IsProbeActive = probe.IsActive,
                        IsConnected = probe.IsConnected,
                        IsEditable = !probe.IsReadOnly,
                        IsMyProbe = probe.IsFavorite,
                        SerialNumber = "0"
                    };

                    // Without an active compensation the calibration fields keep their defaults,
                    // so the probe shows no calibration data.
                    if (probe.ActiveCompensation != null)
                    {
                        newProbe.IsCalibrated = probe.ActiveCompensation.IsCompensated;
                        newProbe.CompensationDate = probe.ActiveCompensation.ProbeCompensationDate;
                        newProbe.CompensationTemperature = probe.ActiveCompensation.ProbeTemperature;
                        newProbe.CompensationTwoSigma = probe.ActiveCompensation.TwoSigma;
                        newProbe.DimensionX = probe.ActiveCompensation.X;
                        newProbe.DimensionY = probe.ActiveCompensation.Y;
                        newProbe.DimensionZ = probe.ActiveCompensation.Z;
                        newProbe.MaxError = probe.ActiveCompensation.MaxError;
                    }

                    // Compensation
                    IProbeCompensation[]? probeCompensationList = null;
                    // Same six-newest rule as for laser-line probes, but hard-probe calibration
                    // entries are built without Seat.
                    _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _compensationLogManager.GetProbeCompensationLog(_deviceManager.DeviceSerialNumber, probe.GetID), taskResult => probeCompensationList = taskResult, 15000);
                    if (probeCompensationList != null && probeCompensationList.Any())
                    {
                        newProbe.LatestCalibrations = probeCompensationList.OrderByDescending(x => x.ProbeCompensationDate).Take(6).Select(x => new ProbeCalibrationInfoModel
                        {
                            IsActive = x.IsActiveCompensation,
                            IsCalibrated = x.IsCompensated,
                            Date = x.ProbeCompensationDate,
                            TwoSigma = x.TwoSigma
                        }).ToArray();
                    }

                    break;
                case VelnonorProbeModel.IProbe:
                    // iProbes are never editable here; the SMR flag chooses between the two
                    // intelligent-probe types, which UpdateProbe and SetAsCurrentProbe handle the
                    // same way.
                    newProbe = new ProbeModel()
                    {
                        ProbeId = probe.GetID,
                        OriginalName = probe.ProbeName,
                        Name = probe.ProbeName,
                        ProbeDiameter = probe.Diameter,
                        Type = probe.IsSMR ? ProbeType.SmrIntelligentProbe : ProbeType.IntelligentProbe,
                        ExpansionCoefficient = probe.ExpansionCoefficient,
                        CustomImageId = probe.CustomImageId,
                        IsProbeActive = probe.IsActive,
                        IsConnected = probe.IsConnected,
                        IsEditable = false,
                        IsMyProbe = probe.IsFavorite,
                        AuxiliarySwitchDeBounceTime = probe.DebounceTime,
                        AuxiliarySwitchMinimumAssertTime = probe.MinimumAssertTime,
                        IsOnHardProbeMode = probe.IsIProbeAsHardProbe,
                        SerialNumber = probe.ProbeSerialNumber,
                        IsCustomizableIProbe = probe.IsCustomizableIProbe,
                        Seat = probe.Seat
                    };

                    if (probe.ActiveCompensation != null)
                    {
                        newProbe.IsCalibrated = probe.ActiveCompensation.IsCompensated;
                        newProbe.CompensationDate = probe.ActiveCompensation.ProbeCompensationDate;
                        newProbe.CompensationTemperature = probe.ActiveCompensation.ProbeTemperature;
                        newProbe.CompensationTwoSigma = probe.ActiveCompensation.TwoSigma;
                        newProbe.DimensionX = probe.ActiveCompensation.X;
                        newProbe.DimensionY = probe.ActiveCompensation.Y;
                        newProbe.DimensionZ = probe.ActiveCompensation.Z;
                        newProbe.MaxError = probe.ActiveCompensation.MaxError;
                    }

                    // Compensation
                    IProbeCompensation[]? iProbeCompensationList = null;
                    _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _compensationLogManager.GetProbeCompensationLog(_deviceManager.DeviceSerialNumber, probe.GetID), taskResult => iProbeCompensationList = taskResult, 15000);
                    if (iProbeCompensationList != null && iProbeCompensationList.Any())
                    {
                        newProbe.LatestCalibrations = iProbeCompensationList.OrderByDescending(x => x.ProbeCompensationDate).Take(6).Select(x => new ProbeCalibrationInfoModel
                        {
                            IsActive = x.IsActiveCompensation,
                            IsCalibrated = x.IsCompensated,
                            Date = x.ProbeCompensationDate,
                            TwoSigma = x.TwoSigma,
                            Seat = x.Seat
                        }).ToArray();
                    }

                    break;
                case VelnonorProbeModel.TriggerProbe:
                case VelnonorProbeModel.SensorProbe:
                    // Trigger and sensor probes share one shape: always editable, never in
                    // hard-probe mode, and carrying the auxiliary switch settings that UpdateProbe
                    // writes back.
                    newProbe = new ProbeModel()
                    {
                        ProbeId = probe.GetID,
                        OriginalName = probe.ProbeName,
                        Name = probe.ProbeName,
                        ProbeDiameter = probe.Diameter,
                        Type = probe.ProbeModel == VelnonorProbeModel.TriggerProbe ? ProbeType.TriggerProbe : ProbeType.SensorProbe,
                        ExpansionCoefficient = probe.ExpansionCoefficient,
                        CustomImageId = probe.CustomImageId,
                        IsProbeActive = probe.IsActive,
                        IsConnected = probe.IsConnected,
                        IsEditable = true,
                        IsMyProbe = probe.IsFavorite,
                        AuxiliarySwitchModeEnable = probe.AuxiliarySwitch,
                        AuxiliarySwitchDeBounceTime = probe.DebounceTime,
                        AuxiliarySwitchMinimumAssertTime = probe.MinimumAssertTime,
                        IsOnHardProbeMode = false,
                        SerialNumber = probe.ProbeSerialNumber,
                        Seat = probe.Seat
                    };

                    // The match ignores case, so any casing of the placeholder serial gets the
                    // serial "0" and the localized default sensor name.
                    if (probe.ProbeSerialNumber.Equals("DefaultSensor", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The iprobe Sdk class does not clear the returned value, so we need to remove it
                        newProbe.SerialNumber = "0";
                        newProbe.OriginalName = Resources.DefaultSensorProbeName;
                        newProbe.Name = Resources.DefaultSensorProbeName;
                    }

                    if (probe.ActiveCompensation != null)
                    {
                        newProbe.IsCalibrated = probe.ActiveCompensation.IsCompensated;
                        newProbe.CompensationDate = probe.ActiveCompensation.ProbeCompensationDate;
                        newProbe.CompensationTemperature = probe.ActiveCompensation.ProbeTemperature;
                        newProbe.CompensationTwoSigma = probe.ActiveCompensation.TwoSigma;
                        newProbe.DimensionX = probe.ActiveCompensation.X;
                        newProbe.DimensionY = probe.ActiveCompensation.Y;
                        newProbe.DimensionZ = probe.ActiveCompensation.Z;
                        newProbe.MaxError = probe.ActiveCompensation.MaxError;
                    }

                    // Compensation
                    IProbeCompensation[]? touchProbeCompensationList = null;
                    // A failed log read leaves LatestCalibrations unset, as in the other branches.
                    _ = await AsyncTaskHelper.ExecuteTaskWithTimeOut(() => _compensationLogManager.GetProbeCompensationLog(_deviceManager.DeviceSerialNumber, probe.GetID), taskResult => touchProbeCompensationList = taskResult, 15000);
                    if (touchProbeCompensationList != null && touchProbeCompensationList.Any())
                    {
                        newProbe.LatestCalibrations = touchProbeCompensationList.OrderByDescending(x => x.ProbeCompensationDate).Take(6).Select(x => new ProbeCalibrationInfoModel
                        {
                            IsActive = x.IsActiveCompensation,
                            IsCalibrated = x.IsCompensated,
                            Date = x.ProbeCompensationDate,
                            TwoSigma = x.TwoSigma,
                            Seat = x.Seat
                        }).ToArray();
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return newProbe;
        }
    }
}
