using GarviTor.Utilities.FileHandling;

namespace Vision.CameraCalibrator.Common.Project
{
   /// <summary>
   /// Utilities for handling: CameraCalibrator projects, project files, and other project related files
   /// </summary>
   public static class ProjectUtilities
   {
      #region Public functions

      /// <summary>
      /// True if the file is a valid calibration project, or a project files file
      /// </summary>
      public static bool IsInputFileValid(string inputFilePath)
      {
         CalibrationProject project;
         CalibrationProjectFilesFile projectFilesFile;
         // A full project file is tried first, then a file holding only the project file paths.
         if (CalibrationProject.IsAValidFile(inputFilePath, out project))
         {
            return true;
         }
         
         if (CalibrationProjectFilesFile.IsAValidFile(inputFilePath, out projectFilesFile))
         {
            return true;
         }

         return false;
      }

      #endregion

   }
}
