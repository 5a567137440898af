/*
 * Reads, writes and checks a JSON document that holds optional metadata and a required set of
 * calibration project file paths. Read turns any error text from JsonFileIO into a null result.
 * The one-argument IsAValidFile only checks that reading succeeds. The two-argument overload also
 * runs the private Validate, which rejects a null document or missing paths and then passes the
 * paths to CalibrationProjectFiles.Validate. WriteToFileFromProject builds a new instance from a
 * CalibrationProject's metadata and file set and writes it.
 */
using GarviTor.General.JsonUtilities;
using Newtonsoft.Json;

namespace Vision.CameraCalibrator.Common
{
   /// <summary>
   /// Describes data and methods for reading/writing calibration project file specification (from/to json)
   /// </summary>
   public class CalibrationProjectFilesFile
   {
      #region Constants

      private const string s_FileDescription = "calibration project specification";

      #endregion

      #region General Functions

      public static bool IsAValidFile(string filePath)
      {
         string errorMessage;
         var projectFilesFile = Read(filePath, out errorMessage);
         return projectFilesFile != null;
      }

      public static bool IsAValidFile(string filePath, out CalibrationProjectFilesFile projectFilesFile)
      {
         string errorMessage;
         projectFilesFile = Read(filePath, out errorMessage);
         // This overload also checks the paths on disk, so it can be stricter than the one above.
         // Validate replaces the read error text with its own message. A null read gives the
         // generic "empty" message. If the read succeeds but validation fails, the parsed object
         // is still handed back.
         return Validate(projectFilesFile, out errorMessage);
      }

      public static CalibrationProjectFilesFile Read(string fileToRead, out string errorMessage)
      {
         var projectFilesFile = JsonFileIO<CalibrationProjectFilesFile>.ReadFromFile(fileToRead, s_FileDescription, out errorMessage);
         // A non-empty error message discards whatever object was returned, so callers only need
         // to test the result for null.
         return string.IsNullOrEmpty(errorMessage) ? projectFilesFile : null;
      } 

      private static bool Validate(CalibrationProjectFilesFile projectFilesFile, out string errorMessage)
      {
         if (projectFilesFile == null)
         {
            errorMessage = "The calibration project specification file is empty.";
            return false;
         }

         // check for required values
         if (projectFilesFile.ProjectFiles == null)
         {
            errorMessage = "The calibration project specification file is missing the file paths.";
            return false;
         }

         // Input files are checked before output files, and the first failing check supplies the
         // message.
         return CalibrationProjectFiles.Validate(projectFilesFile.ProjectFiles, out errorMessage);
      }

      public bool WriteToFile(string filePath, out string errorMessage)
      {
         return JsonFileIO<CalibrationProjectFilesFile>.WriteToFile(filePath, this, "calibration project files", out errorMessage);
      }

      /// <summary>
      /// The project's Metadata and ProjectFiles objects are assigned by reference, not copied, so
      /// the document holds the project's current values at the moment of writing.
      /// </summary>
      public static bool WriteToFileFromProject(string filePath, Project.CalibrationProject project, out string errorMessage)
      {

         // return true if the file can be written with the input files
         var projectFilesFile = new CalibrationProjectFilesFile()
         {
            Metadata = project.Metadata,
            ProjectFiles = project.ProjectFiles
         };

         return projectFilesFile.WriteToFile(filePath, out errorMessage);
      }

      #endregion
      #region Properties

      [JsonProperty(PropertyName = "metadata")]
      public GarviTor.Connect.Common.JsonMetadata Metadata { get; set; }

      // should always be the case that the project files are required
      [JsonProperty(PropertyName = "projectFiles"), JsonRequired]
      public CalibrationProjectFiles ProjectFiles { get; set; }

      #endregion

   }
}
