using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using GarroDex.Interfaces;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.ViewModels.Probe;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the Laser Line Probe Manager methods and events.
    /// </summary>
    public interface ILlpManager : IDisposable
    {
        /// <summary>
        /// Active laser-line probe type.
        /// </summary>
        ProbeType ProbeType { get; }

        /// <summary>
        /// Serial number of the probe currently loaded.
        /// </summary>
        string LlpSerialNumber { get; }

        /// <summary>
        /// Laser Line Probe connection status.
        /// </summary>
        bool IsLlpConnected { get; }

        /// <summary>
        /// A laser-line probe is in use.
        /// </summary>
        bool IsLlpActive { get; }

        /// <summary>
        /// Gets the minimum possible value for Exposure.
        /// </summary>
        int MinExposure { get; }

        /// <summary>
        /// Gets the maximum possible value for Exposure.
        /// </summary>
        int MaxExposure { get; }

        /// <summary>
        /// Gets the minimum possible value for Color Exposure.
        /// </summary>
        int MinColorExposure { get; }

        /// <summary>
        /// Gets the maximum possible value for Color Exposure.
        /// </summary>
        int MaxColorExposure { get; }

        /// <summary>
        /// Gets the default value for Color Exposure.
        /// </summary>
        int DefaultColorExposure { get; }

        /// <summary>
        /// Gets the minimum possible value for Target Color Brightness percentage.
        /// </summary>
        int MinColorBrightness { get; }

        /// <summary>
        /// Gets the maximum possible value for Target Color Brightness percentage.
        /// </summary>
        int MaxColorBrightness { get; }

        /// <summary>
        /// Gets the default value for Target Color Brightness percentage.
        /// </summary>
        int DefaultColorBrightness { get; }

        /// <summary>
        /// Gets the minimum possible value for Color Maximum Auto Exposure.
        /// </summary>
        int MinColorMaxAutoExposure { get; }

        /// <summary>
        /// Gets the maximum possible value for Color Maximum Auto Exposure.
        /// </summary>
        int MaxColorMaxAutoExposure { get; }

        /// <summary>
        /// Gets the default value for Color Maximum Auto Exposure.
        /// </summary>
        int DefaultColorMaxAutoExposure { get; }

        /// <summary>
        /// Gets the minimum possible width of the precision window.
        /// </summary>
        double PrecisionWindowMinWidth { get; }

        /// <summary>
        /// Gets the minimum possible height of the precision window.
        /// </summary>
        double PrecisionWindowMinHeight { get; }

        /// <summary>
        /// Gets a value indicating whether the currently connected probe has colors available.
        /// </summary>
        bool IsColorAvailable { get; }

        /// <summary>
        /// Gets the minimum possible value for Color Maximum Gain.
        /// </summary>
        int MinColorMaxGain { get; }

        /// <summary>
        /// Gets the maximum possible value for Color Maximum Gain.
        /// </summary>
        int MaxColorMaxGain { get; }

        /// <summary>
        /// Gets the default value for Color Maximum Gain.
        /// </summary>
        int DefaultColorMaxGain { get; }

        /// <summary>
        /// Gets a value indicating whether the connected probe supports high density mode.
        /// </summary>
        bool HighDensitySupported { get; }

        /// <summary>
        /// Gets a value indicating whether the connected probe supports maximum scan rate setting.
        /// </summary>
        bool MaxScanRateSupported { get; }

        /// <summary>
        /// Gets the increment step for maximum scan rate.
        /// </summary>
        int MaxScanRateIncrement { get; }

        /// <summary>
        /// Gets the minimum possible value for maximum scan rate.
        /// </summary>
        int MinMaxScanRate { get; }

        /// <summary>
        /// Gets the maximum possible value for maximum scan rate.
        /// </summary>
        int MaxMaxScanRate { get; }

        /// <summary>
        /// Gets a value indicating whether the connected probe supports Dark and Shiny mode.
        /// </summary>
        bool DarkAndShinyModeSupported { get; }

        /// <summary>
        /// Raised when communication to the LLP is lost.
        /// </summary>
        event EventHandler<EventArgs<string>> ConnectionToLlpLost;

        /// <summary>
        /// Raised when communication to the laser-line probe has been restored.
        /// </summary>
        event EventHandler<EventArgs<string>> ConnectionToLlpRestored;

        /// <summary>
        /// Raised when a new preview image is available.
        /// </summary>
        event EventHandler<PreviewImageEventArgs> OnPreviewImageUpdate;

        /// <summary>
        /// Raised when there is an update of the Laser Line probe.
        /// </summary>
        event EventHandler<EventArgs<ILaserLineProbeUpdate>> LaserLineProbeUpdate;

        /// <summary>
        /// Prepare a Laser Line for use.
        /// </summary>
        /// <param name="llpSerialNumber">Probe to load.</param>
        Task LoadLlp(string llpSerialNumber);

        /// <summary>
        /// Undo all LLP Settings modifications.
        /// </summary>
        /// <param name="initialLlpModel">Initial LLP Settings.</param>
        /// <param name="newLlpModel">New LLP Settings</param>
        Task<bool> UndoLlpPropertiesChanges(LaserLineProbeBaseModel initialLlpModel, LaserLineProbeBaseModel newLlpModel);

        /// <summary>
        /// Set and enable or disable the range finder.
        /// </summary>
        /// <param name="isRangeFinderOn">Enable or disable range finder.</param>
        Task SetLlpRangeFinder(bool isRangeFinderOn);

        /// <summary>
        /// Set the Laser Range Finder Enable On and Off.
        /// </summary>
        /// <param name="isRangeFinderLaserEnabled">Enable or disable range finder laser.</param>
        Task SetLlpRangeFinderLaser(bool isRangeFinderLaserEnabled);

        /// <summary>
        /// Set the Laser Line Probe Light Mode.
        /// </summary>
        /// <param name="mode">Light mode selected.</param>
        Task SetColorMode(VelnonorLaserLineProbeMode mode);

        /// <summary>
        /// Change the useLED state.
        /// </summary>
        /// <param name="enabled">Enable use of the LED.</param>
        Task SetLed(bool enabled);

        /// <summary>
        /// Changes the Color exposure value.
        /// </summary>
        /// <param name="exposure">Exposure value.</param>
        Task SetColorExposure(int exposure);

        /// <summary>
        /// Sets the laser intensity for the Laser Line Probe
        /// </summary>
        /// <param name="laserIntensity">Laser intensity value to set.</param>
        Task SetLlpLaserIntensity(int laserIntensity);

        /// <summary>
        /// Gets the laser intensity for the Laser Line Probe
        /// </summary>
        int GetLaserIntensity();

        /// <summary>
        /// Sets the noise threshold for the Laser Line Probe
        /// </summary>
        /// <param name="noiseThreshold">Noise Threshold value to set.</param>
        Task SetLlpNoiseThreshold(int noiseThreshold);

        /// <summary>
        /// Sets the flag if use the reflection filter.
        /// </summary>
        /// <param name="isReflectionFilterOn">Flag if use the reflection filter.</param>
        Task SetLlpReflectionFilterOn(bool isReflectionFilterOn);

        /// <summary>
        /// Sets the value of the reflection filter.
        /// </summary>
        /// <param name="reflectionFilterValue">Reflection filter value.</param>
        Task SetLlpReflectionFilterValue(int reflectionFilterValue);

        /// <summary>
        /// Sets the flag if use the movement filter.
        /// </summary>
        /// <param name="isMovementFilterOn">Flag if use the movement filter.</param>
        Task SetLlpMovementFilterOn(bool isMovementFilterOn);

        /// <summary>
        /// Sets the value of the movement filter.
        /// </summary>
        /// <param name="movementFilterValue">Movement filter value.</param>
        Task SetLlpMovementFilterValue(double movementFilterValue);

        /// <summary>
        /// Sets the exposure value.
        /// </summary>
        /// <param name="exposure">Exposure value.</param>
        Task SetLlpExposure(int exposure);

        /// <summary>
        /// Gets the exposure value.
        /// </summary>
        int GetLlpExposure();

        /// <summary>
        /// Sets the peak threshold value.
        /// </summary>
        /// <param name="peakThreshold">Peak threshold value.</param>
        Task SetLlpPeakThreshold(int peakThreshold);

        /// <summary>
        /// Sets the scan density.
        /// </summary>
        /// <param name="scanDensity">Scan density value.</param>
        Task SetLlpScanDensity(LlpScanDensities scanDensity);

        /// <summary>
        /// Sets the scan rate.
        /// </summary>
        /// <param name="scanRate">Scan rate.</param>
        Task SetLlpScanRate(LlpScanRates scanRate);

        /// <summary>
        /// Sets the scan algorithm.
        /// </summary>
        /// <param name="scanAlgorithm">Scan algorithm.</param>
        Task SetLlpScanAlgorithm(LlpScanAlgorithms scanAlgorithm);

        /// <summary>
        /// Sets the width threshold value.
        /// </summary>
        /// <param name="widthThreshold">Width threshold value.</param>
        Task SetLlpWidthThreshold(int widthThreshold);

        /// <summary>
        /// Sets the probe angular filter value.
        /// </summary>
        /// <param name="exposure">Angular filter value.</param>
        Task SetAngularFilter(int exposure);

        /// <summary>
        /// Sets the high density mode On or Off.
        /// </summary>
        /// <param name="highDensityEnabled">Boolean flag, indicate if high density mode is on.</param>
        Task SetLlpHighDensityOn(bool highDensityEnabled);

        /// <summary>
        /// Sets the max scan rate.
        /// </summary>
        /// <param name="maxScanRate">Max scan rate valid value between 4 and 1000.</param>
        Task SetLlpMaxScanRate(int maxScanRate);

        /// <summary>
        /// Sets the Dark and Shiny mode.
        /// </summary>
        /// <param name="enabled">Enable Dark and Shiny mode.</param>
        Task SetDarkAndShinyMode(bool enabled);

        /// <summary>
        /// Gets the current precision window.
        /// </summary>
        Task<PrecisionWindow> GetPrecisionWindow();

        /// <summary>
        /// Gets the current precision mode.
        /// </summary>
        Task<PrecisionMode> GetPrecisionMode();

        /// <summary>
        /// Sets the precision mode and window.
        /// </summary>
        /// <param name="mode">The precision mode to set. Will be unchanged if null.</param>
        /// <param name="window">The precision window to set. Use BestFitWindow to configure a custom window to fit the current target. Will be unchanged if null.</param>
        Task SetPrecisionMode(PrecisionMode mode, PrecisionWindow window = null);

        /// <summary>
        /// Gets the maximum precision window depth of the device.
        /// </summary>
        /// <returns>A <see cref="PrecisionWindow"/> object representing the maximum depth of the precision window.</returns>
        PrecisionWindow GetMaxPrecisionWindow();

        /// <summary>
        /// Sets the Color Algorithm type.
        /// </summary>
        /// <param name="value">Color Algorithm.</param>
        Task SetColorAlgorithm(ColorAlgorithm value);

        /// <summary>
        /// Sets the Color Maximum Auto Exposure.
        /// </summary>
        /// <param name="value">Maximum auto exposure value.</param>
        Task SetColorMaxAutoExposure(int value);

        /// <summary>
        /// Sets the Color Target Brightness.
        /// </summary>
        /// <param name="value">percentage value of brightness.</param>
        Task SetColorBrightness(int value);

        /// <summary>
        /// Sets the Color Maximum Gain.
        /// </summary>
        /// <param name="value">maximum gain value.</param>
        Task SetColorMaxGain(int value);

        /// <summary>
        /// Gets the list of LLP Settings.
        /// </summary>
        Task<List<LlpBaseSettingModel>> LoadLlpSettings();

        /// <summary>
        /// Saves a new SettingModel to the database.
        /// </summary>
        /// <param name="llpSettingModel">LLP Setting to save.</param>
        Task<bool> SaveNewLlpSetting(LlpBaseSettingModel llpSettingModel);

        /// <summary>
        /// Updates a SettingModel to the database.
        /// </summary>
        /// <param name="llpSettingModel">Laser Line Probe Setting to update.</param>
        Task<bool> UpdateLlpSetting(LlpBaseSettingModel llpSettingModel);

        /// <summary>
        /// Deletes a SettingModel from the database.
        /// </summary>
        /// <param name="llpSettingModel">Laser Line Probe Setting to delete.</param>
        Task<bool> DeleteLlpSetting(LlpBaseSettingModel llpSettingModel);

        /// <summary>
        /// Gets the two active settings stored in the LLP for the user.
        /// </summary>
        /// <returns>Currect Laser Line Probe Setting.</returns>
        LlpBaseSettingModel GetCurrentLlpSetting();

        /// <summary>
        /// Sets setting to the device based on the current target, and update current llp settings.
        /// </summary>
        Task<LlpBaseSettingModel> AutoUpdateLlpSetting();

        /// <summary>
        /// Sets LLP Settings to the LLP.
        /// </summary>
        /// <param name="llpSetting">Laser Line Probe Setting to set</param>
        Task SetSettingOnLlp(LlpBaseSettingModel llpSetting);

        /// <summary>
        /// Convert a GarroDex to WPF Rect.
        /// </summary>
        /// <param name="window">Garrodex precise window to convert to WPF rect.</param>
        Rect ConvertFrom(PrecisionWindow window);

        /// <summary>
        /// Convert a WPF Rect to GarroDex.
        /// </summary>
        /// <param name="window">wpf rect precise window to convert to garrodex.</param>
        PrecisionWindow ConvertFrom(Rect window);

        /// <summary>
        /// Updates the desired Preview Image Size.
        /// </summary>
        /// <param name="width">Preview image width.</param>
        /// <param name="height">Preview image height.</param>
        void UpdatePreviewImageSize(int width, int height);

        /// <summary>
        /// Enable Preview Images.
        /// </summary>
        /// <param name="isVisibleLightEnabled">If visibility light on.</param>
        bool EnablePreviewImage(bool isVisibleLightEnabled);

        /// <summary>
        /// Disable Preview Images.
        /// </summary>
        /// <param name="isVisibleLightEnabled">If visibility light on.</param>
        bool DisablePreviewImage(bool isVisibleLightEnabled);

        /// <summary>
        /// Asynchronously enable Preview Images.
        /// </summary>
        /// <param name="isVisibleLightEnabled">If visibility light on.</param>
        Task EnablePreviewImageAsync(bool isVisibleLightEnabled);

        /// <summary>
        /// Asynchronously disable Preview Images.
        /// </summary>
        /// <param name="isVisibleLightEnabled">If visibility light on.</param>
        Task DisablePreviewImageAsync(bool isVisibleLightEnabled);
    }
}
