/*
 * Contract for a dialog that edits one Llp scan setting. It exposes the allowed algorithms, rates
 * and densities, tracks pending and dirty changes, and offers load, reload, accept, save, delete,
 * automatic update and undo operations. Save, delete and undo are asynchronous and return a bool,
 * while loading a setting is synchronous and also returns a bool.
 */
using GarroDex.Presentation.Core.Interfaces;
using System;
using System.Threading.Tasks;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Services;

namespace GarroDex.Presentation.Interfaces
{
    public interface ILlpSettingViewModel : IDialog, IDisposable
    {
        ILlpManager LlpManager { get; set; }
        LlpScanAlgorithms[] AvailableAlgorithms { get; set; }
        LlpScanRates[] AvailableScanRates { get; set; }
        LlpScanDensities[] AvailableScanDensities { get; set; }        
        LlpBaseSettingModel Setting { get; }
        string Name { get; }
        bool IsCustomSetting { get; }
        bool HasPendingChanges { get; }
        bool IsModelDirty { get; }
        bool IsAutoButtonEnable { get; }
        bool IsColorEnabled { get; set; }
        bool IsWindowingEnabled { get; set; }
        bool IsHighPrecisionModeEnabled { get; set; }
        bool LoadDataSetting(LlpBaseSettingModel settingItem);
        bool LoadNewDataSetting();
        bool LoadNewDataSetting(LlpBaseSettingModel newSetting);
        void ReloadSettingData(LlpBaseSettingModel newSetting);
        void AcceptDataSettingChanges();
        Task<bool> SaveSettingChanges();
        Task<bool> DeleteSetting();
        Task AutoUpdateSetting();
        /// <summary>
        /// loadOlderSettingsOnSdk is true when the caller omits it.
        /// </summary>
        Task<bool> UndoSettingChanges(bool loadOlderSettingsOnSdk = true);
    }
}
