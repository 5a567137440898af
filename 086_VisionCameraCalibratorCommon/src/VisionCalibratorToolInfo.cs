/*
 * Supplies the calibrator tool's title, its program-data subfolder and its licensing product
 * identifiers to the ApplicationLicenceInfo base.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.VelnonorLicensing;

namespace Vision.CameraCalibrator.Common
{
   public class VisionCalibratorToolInfo : ApplicationLicenceInfo
   {
      #region Public static functions

      /// <summary>
      /// CalibratorSettings joins this relative path under CommonApplicationData to find its
      /// settings file.
      /// </summary>
      public static string ProgramDataSubFolder => "Vision\\Vision Camera Calibrator";

      #endregion

      #region Properties

      public override string ApplicationTitle => "Vision Camera Calibrator Tool";

      public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.VisionCalibratorTool;

      public override ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();

      #endregion
   }
}
