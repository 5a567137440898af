/*
 * Reads color-camera and precision settings from a laser line probe and turns them into values
 * that stay inside the probe's own limits. Exposure, maximum auto exposure and maximum gain are
 * clamped to their supported bounds, while an out-of-range brightness is replaced by the probe's
 * default. Precision window and mode calls that throw are logged and answered with defaults, so a
 * failing probe does not stop the mapping.
 */
namespace GarroDex.Presentation.Helpers
{
  using System;
  using AutoMapper;
  using GarroDex.Interfaces;
  using GarroDex.Presentation.ViewModels.Probe;
  using Serilog;

  public sealed partial class SdkEntityMapper
  {
    private static readonly object SyncRoot = new object();

    // Helper functions for the camera properties.
    private static ColorAlgorithm GetColorAlgorithm(ILaserLineProbe src) =>
      src.GetColorScanAlgorithm() == VelnonorColorScanAlgorithm.VelnonorColorScanAlgorithmNone ?
        ColorAlgorithm.FixedExposure :
        ColorAlgorithm.AutoExposure;

    /// <summary>
    /// Clamps the reading into the supported range; with bounds 10..500, a reading of 700 yields
    /// 500 and a reading of 3 yields 10.
    /// </summary>
    private static int GetColorExposure(ILaserLineProbe src)
    {
      var cameraExposure = src.GetColorExposure();
      if (cameraExposure < src.MinColorExposure)
        return src.MinColorExposure;

      return cameraExposure > src.MaxColorExposure ? src.MaxColorExposure : cameraExposure;
    }

    private static int GetColorBrightness(ILaserLineProbe src)
    {
      var cameraBrightness = src.GetColorBrightness();
      // Unlike exposure, brightness is not clamped: with bounds 0..255, a reading of 300 gives the
      // default brightness, not 255.
      return cameraBrightness < src.MinColorBrightness || cameraBrightness > src.MaxColorBrightness
        ? src.DefaultColorBrightness
        : cameraBrightness;
    }

    private static int GetColorMaxAutoExposure(ILaserLineProbe src)
    {
      var cameraMaxAutoExposure = src.GetMaxAutoColorExposure();
      if (cameraMaxAutoExposure < src.MinColorAutoExposure)
        return src.MinColorAutoExposure;

      return cameraMaxAutoExposure > src.MaxColorAutoExposure
        ? src.MaxColorAutoExposure
        : cameraMaxAutoExposure;
    }

    private static int GetColorMaxGain(ILaserLineProbe src)
    {
      var cameraMaxGain = src.GetColorMaxGain();
      if (cameraMaxGain < src.MinColorGainSupported)
        return src.MinColorGainSupported;

      return cameraMaxGain > src.MaxColorGainSupported
        ? src.MaxColorGainSupported
        : cameraMaxGain;
    }

    private PrecisionWindow GetPrecisionWindow(ILaserLineProbe laserLineProbe)
    {
      // Fallback window starts at the origin and spans the full COG column and row width.
      var defaultWindow = new PrecisionWindow
      {
        Left = 0,
        Top = 0,
        Right = laserLineProbe.MaxCogColumnWidth,
        Bottom = laserLineProbe.MaxCogRowWidth
      };

      try
      {
        // A null window is treated the same as a failed call.
        return laserLineProbe.GetPrecisionWindow() ?? defaultWindow;
      }
      catch (Exception e)
      {
        Log.ForContext<SdkEntityMapper>()
           .Warning(e, "Failed to get precision window, returning default window");

        return defaultWindow;
      }
    }

    private PrecisionMode GetPrecisionMode(ILaserLineProbe laserLineProbe)
    {
      try
      {
        return laserLineProbe.GetPrecisionMode();
      }
      catch (Exception e)
      {
        // Any exception yields Standard mode and is logged as a warning instead of being thrown to
        // the caller.
        var defaultPrecisionMode = PrecisionMode.Standard;
        Log.ForContext<SdkEntityMapper>()
           .Warning(e, $"Failed to get precision mode, returning {defaultPrecisionMode}");
        return defaultPrecisionMode;
      }
    }
  }
}
