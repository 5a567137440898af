using System.Linq;
using GarviTor.Spatial.LASZ;
using Newtonsoft.Json;
using System.IO;
using GarviTor.Connect.Viewer;
using GarviTor.Utilities.FileHandling;
using GarviTor.Vision.Calibration;

namespace Vision.CameraCalibrator.Common
{
   /// <summary>
   /// Describes the input and output files for a calibration project (from/to json)
   /// </summary>
   public class CalibrationProjectFiles
   {
      #region Public functions

      /// <summary>
      /// Input files are checked first; the output check runs only if they pass, so the message is
      /// from the first failure.
      /// </summary>
      public static bool Validate(CalibrationProjectFiles projectFiles, out string errorMessage)
      {
         return ProjectInputFiles.Validate(projectFiles.InputFiles, out errorMessage) &&
                ProjectOutputFiles.Validate(projectFiles.OutputFiles, out errorMessage);
      }

      #endregion

      #region Properties

      // the file paths that are required for input
      [JsonProperty(PropertyName = "inputFiles"), JsonRequired]
      public ProjectInputFiles InputFiles { get; set; }

      // the file paths for output
      [JsonProperty(PropertyName = "outputFiles"), JsonRequired]
      public ProjectOutputFiles OutputFiles { get; set; }
      #endregion

      #region Construction and Destruction

      /// <summary>
      /// Constructor
      /// </summary>
      public CalibrationProjectFiles()
      {
         InputFiles = new ProjectInputFiles();
         OutputFiles = new ProjectOutputFiles();
      }

      #endregion


   }

   /// <summary>
   /// Describes the input files that are required to run a project for calibration (from/to json)
   /// </summary>
   public class ProjectInputFiles
   {
      #region Public functions

      /// <summary>
      /// Returns true if the input files are valid, along with an error message if there was a problem.
      /// </summary>
      public static bool Validate(ProjectInputFiles inputFiles, out string errorMessage)
      {
         // check the las file
         if (!LASZFileReadWrite.IsValidLasFile(inputFiles.PointCloudFilePath, out errorMessage))
         {
            return false;
         }

         // check the folder
         if (!Directory.Exists(inputFiles.ImageFolderPath))
         {
            errorMessage = "Image folder specified does not exist.";
            return false;
         }

         // check the pose file
         if (!ConnectImagePoseFile.IsValidGSVisionFile(inputFiles.PoseFilePath))
         {
            errorMessage = "Image Pose file specified is not valid.";
            return false;
         }

         // check camera calibration file
         if (!CameraCalibrationFile.IsValidCameraCalFile(inputFiles.OriginalCameraCalFilePath))
         {
            errorMessage = "Camera Calibration input file specified is not valid.";
            return false;
         }


         // Cleared so success never returns the point cloud check's message.
         errorMessage = "";

         return true;
      }

      #endregion

      #region Properties

      [JsonProperty(PropertyName = "pointCloudFilePath"), JsonRequired]
      public string PointCloudFilePath { get; set; }

      [JsonProperty(PropertyName = "imageFolderPath"), JsonRequired]
      public string ImageFolderPath { get; set; }

      [JsonProperty(PropertyName = "poseFilePath"), JsonRequired]
      public string PoseFilePath { get; set; }

      [JsonProperty(PropertyName = "originalCameraCalFilePath"), JsonRequired]
      public string OriginalCameraCalFilePath { get; set; }

      #endregion

   }

   /// <summary>
   /// Describes the output files that are required when a project is run for calibration (from/to json)
   /// </summary>
   public class ProjectOutputFiles
   {
      #region Public functions

      /// <summary>
      /// Each path is checked by name so the message says which output is at fault.
      /// </summary>
      public static bool Validate(ProjectOutputFiles outputFiles, out string errorMessage)
      {
         errorMessage = string.Empty;
         if (!FileUtilities.ValidateFilePath(outputFiles.SystemCameraCalFilePath, "Updated Camera Calibration", ref errorMessage))
         {
            return false;
         }

         if (!FileUtilities.ValidateFilePath(outputFiles.CameraCalBackupBaseFilePath, "Camera Calibration Backup", ref errorMessage))
         {
            return false;
         }

         if (!FileUtilities.ValidateFilePath(outputFiles.CalibrationReportBaseFilePath, "Calibration Report", ref errorMessage))
         {
            return false;
         }

         return true;
      }

      #endregion

      #region Properties

      [JsonProperty(PropertyName = "systemCameraCalFilePath"), JsonRequired]
      public string SystemCameraCalFilePath { get; set; }

      [JsonProperty(PropertyName = "cameraCalBackupBaseFilePath"), JsonRequired]
      public string CameraCalBackupBaseFilePath { get; set; }

      [JsonProperty(PropertyName = "calibrationReportBaseFilePath"), JsonRequired]
      public string CalibrationReportBaseFilePath { get; set; }

      #endregion
   }
}
