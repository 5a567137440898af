using System;
using System.Collections.ObjectModel;
using System.Linq;
using GarviTor.Connect.Common;
using GarviTor.General.JsonUtilities;
using Newtonsoft.Json;

namespace Vision.CameraCalibrator.Common.Project
{
   /// <summary>
   /// Describes data and methods for reading/writing a calibration project (from/to json)
   /// </summary>
   public class CalibrationProject
   {
      #region Construction and Destruction

      /// <summary>
      /// Constructor
      /// </summary>
      public CalibrationProject(string datasetName)
      {
         // Each new project gets fresh metadata and a new random ID; reading from file replaces
         // both.
         Metadata = new JsonMetadata(s_Format, s_Version, datasetName, s_Description);

         // assign a unique project ID
         ProjectID = Guid.NewGuid().ToString();

         XYZDataSets = new ObservableCollection<XYZPointDataSet>();
      }

      #endregion

      #region Public functions

      /// <summary>
      /// Valid means it parsed with no error; the project's files and paths are not checked.
      /// </summary>
      public static bool IsAValidFile(string filePath)
      {
         string errorMessage;
         var project = Read(filePath, out errorMessage);
         return (project != null);
      }

      public static bool IsAValidFile(string filePath, out CalibrationProject project)
      {
         string errorMessage;
         project = Read(filePath, out errorMessage);
         return (project != null);
      }

      public static CalibrationProject Read(string fileToRead, out string errorMessage)
      {
         var project = JsonFileIO<CalibrationProject>.ReadFromFile(fileToRead, "calibration project", out errorMessage);
         // Requires both no error and a non-null result before a project is returned.
         return string.IsNullOrEmpty(errorMessage) && project != null ? project : null;
      }

      public bool WriteToFile(string projectFile, out string errorMessage)
      {
         return JsonFileIO<CalibrationProject>.WriteToFile(projectFile, this, "calibration project", out errorMessage);
      }

      #endregion

      #region Constants
      private static readonly string s_Format = "vision_system_calibration";
      private static readonly string s_Version = "1.0";
      private static readonly string s_Description = "Vision System Calibration Data";
      #endregion

      #region Properties

      // -- not serialized in json
      [JsonIgnore]
      public static string ProjectFileExtension => "gs-vision-calib";

      // -- not serialized in json
      [JsonIgnore]
      public static string ProjectFileExtensionRegex => ".*\\.(" + ProjectFileExtension.ToLower() + "|" + ProjectFileExtension.ToUpper() + ")$";

      // -- not serialized in json
      [JsonIgnore]
      public static string ProjectFileFilter => "Calibration Files (*." + ProjectFileExtension + ")|*." + ProjectFileExtension;


      // should always included on a save, will combine stored metadata with SLAM version and writein json
      [JsonProperty(PropertyName = "metadata")]
      public JsonMetadata Metadata { get; set; }

      // on a read, should always be read and checked that it's not null, but on a write will be generated if it doesn't exist
      [JsonProperty(PropertyName = "projectID"), JsonRequired]
      public string ProjectID { get; private set; }

      // the files that are associated with this project
      [JsonProperty(PropertyName = "projectFiles"), JsonRequired]
      public CalibrationProjectFiles ProjectFiles { get; set; }

      // all the XYZ data sets
      [JsonProperty(PropertyName = "xyzDataSets")]
      public ObservableCollection<XYZPointDataSet> XYZDataSets { get; set; }

      #endregion


   }
}
