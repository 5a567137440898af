/*
 * Holds user defaults for the calibrator: a zoom level of 4 and a profile width of 0.1 unless
 * changed. They persist through ParametersWithLastUsedFile, where RetrieveOptions loads the last
 * stored instance and StoreOptions writes the current one.
 */
using System;
using System.IO;
using GarviTor.Utilities.FileHandling;

namespace Vision.CameraCalibrator.Common.Settings
{
   public class CalibratorSettings : IParametersWithLastUsedFileBase
   {
      #region Construction and destruction

      public CalibratorSettings()
      {
      }

      #endregion

      #region Public functions

      public static CalibratorSettings RetrieveOptions()
      {
         return ParametersWithLastUsedFile<CalibratorSettings>.GetLastUsedOptions();
      }

      public void StoreOptions()
      {
         ParametersWithLastUsedFile<CalibratorSettings>.WriteOptionsFile(this);
      }

      #endregion

      #region Properties

      public int DefaultZoomLevel { get; set; } = 4;

      public float DefaultProfileWidth { get; set; } = 0.1f;

      public string LastUsedOptionsFilePath
      {
         get
         {
            // The file lives under CommonApplicationData in the tool's program-data subfolder, so
            // it is machine-wide and not per user.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GarviTor", VisionCalibratorToolInfo.ProgramDataSubFolder, "Last Used Camera Calibrator Settings.xml");
         }
      }

      #endregion
   }
}
