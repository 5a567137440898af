/*
 * Contract for a dialog listing Llp settings for one ProbLlpType. LoadData takes the type, a
 * custom setting and an editable flag. Other members report pending changes and whether the
 * current setting is valid, and update or reload the custom setting. The algorithm, rate and
 * density arrays can be set by callers.
 */
using GarroDex.Presentation.Core.Interfaces;
using System;
using System.Threading.Tasks;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Services;

namespace GarroDex.Presentation.Interfaces
{
    public interface ILlpSettingsListViewModel : IDialog, IDisposable
    {
        LlpScanAlgorithms[] AvailableAlgorithms { get; set; }
        LlpScanRates[] AvailableScanRates { get; set; }
        LlpScanDensities[] AvailableScanDensities { get; set; }
        bool IsColorEnabled { get; set; }
        bool IsWindowingEnabled { get; set; }
        bool IsHighPrecisionModeEnabled { get; set; }
        ILlpManager LlpManager { get; set; }
        Task<bool> LoadData(ProbLlpType llpType, LlpBaseSettingModel customSetting, bool isEditable);
        bool HasPendingChanges();
        bool IsCurrentSettingValid();
        void UpdateCustomSetting();
        Task<bool> ReloadOriginalCustomSetting();
    }
}
