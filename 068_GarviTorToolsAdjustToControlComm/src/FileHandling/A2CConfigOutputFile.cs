/*
 * Writes and reads the JSON results file of the configuration tool. The file has a metadata block
 * with a fixed format name and version, plus a results block holding the continue flag, survey
 * path, method, scanner type and control point capture type. Writers build the object through the
 * constructor and pass it to the generic JSON file helper. Readers go through Read, which rejects
 * a file unless its format and version match the constants and its results pass
 * A2CConfigResults.Validate.
 */
using GarviTor.Connect.Common;
using GarviTor.DataFiles.Files;
using GarviTor.General.JsonUtilities;
using GarviTor.Types;
using Newtonsoft.Json;

namespace GarviTor.Tools.AdjustToControl.Common.FileHandling
{
    public class A2CConfigOutputFile
    {
        /// <summary>
        /// Read compares the stored format and version with these exact strings, so changing either
        /// makes files written earlier unreadable.
        /// </summary>
        private const string s_Format = "a2c_configuration_tool_results";
        private const string s_Version = "1.0";
        private const string s_Description = "Adjust To Control Configuration Tool Results";

        [JsonProperty(PropertyName = "metadata")]
        [JsonRequired]
        public JsonMetadata Metadata { get; set; }

        [JsonProperty(PropertyName = "results")]
        [JsonRequired]
        public A2CConfigResults Results { get; set; }

        /// <summary>
        /// Sets both blocks at once; datasetName goes only into the metadata, and
        /// referencePointType is stored under the controlPointCaptureType key.
        /// </summary>
        public A2CConfigOutputFile(string datasetName, bool continueProcess, string surveyFilePath, A2CUtilities.A2CMethod method, ScannerType scannerType, ReferencePointType referencePointType)
        {
            Metadata = new JsonMetadata(s_Format, s_Version, datasetName, s_Description);
            Results = new A2CConfigResults(continueProcess, surveyFilePath, method, scannerType, referencePointType);
        }

        public bool WriteToFile(string filePath, out string errorMessage)
        {
            return JsonFileIO<A2CConfigOutputFile>.WriteToFile(filePath, this, "A2C results file", out errorMessage);
        }

        public static bool WriteToFile(string filePath, string datasetName, bool continueProcess, string surveyFilePath, A2CUtilities.A2CMethod method, ScannerType scannerType, ReferencePointType referencePointType, out string errorMessage)
        {
            A2CConfigOutputFile jsonConfigFile = new A2CConfigOutputFile(datasetName, continueProcess, surveyFilePath, method, scannerType, referencePointType);
            return jsonConfigFile.WriteToFile(filePath, out errorMessage);
        }

        /// <summary>
        /// Writes a stop result: Continue is false, the dataset and survey path are empty, and the
        /// method, scanner and capture type take the fixed values Rigid, Cpp and Unknown. Because
        /// Continue is false, Validate does not check the empty survey path, so Read accepts this
        /// file back.
        /// </summary>
        public static bool WriteOnAbort(string filePath, out string errorMessage)
        {
            return WriteToFile(filePath, "", false, "", A2CUtilities.A2CMethod.Rigid, ScannerType.Cpp, ReferencePointType.Unknown, out errorMessage);
        }

        public static bool IsAValidFile(string filePath, out A2CConfigOutputFile fileContents)
        {
            return IsAValidFile(filePath, out fileContents, out _);
        }

        public static bool IsAValidFile(string filePath, out A2CConfigOutputFile fileContents, out string errorMessage)
        {
            fileContents = Read(filePath, out errorMessage);
            return fileContents != null;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: read error, missing metadata,
        /// format, version, then results. Each failure returns null with errorMessage set, so
        /// callers test the return value rather than the message.
        /// </summary>
        public static A2CConfigOutputFile Read(string filePath, out string errorMessage)
        {
            A2CConfigOutputFile configContents = JsonFileIO<A2CConfigOutputFile>.ReadFromFile(filePath, "A2C Config Tool report", out errorMessage);
            // Either a message or a null object from the helper counts as failure, and the
            // helper's message is passed on unchanged.
            if (!string.IsNullOrEmpty(errorMessage) || configContents == null)
            {
                return null;
            }

            if (configContents.Metadata == null)
            {
                errorMessage = "No metadata in the A2C Config Tool report file.";
                return null;
            }
            
            if (configContents.Metadata.Format != s_Format)
            {
                errorMessage = "Could not recognise the file format: " + configContents.Metadata.Format + ".";
                return null;
            }

            if (configContents.Metadata.Version != s_Version)
            {
                errorMessage = "Could not recognise the file version: " + configContents.Metadata.Version + ".";
                return null;
            }

            if (!A2CConfigResults.Validate(configContents.Results, out errorMessage))
            {
                return null;
            }
            return configContents;
        }
    }

    public class A2CConfigResults
    {
        [JsonProperty(PropertyName = "continue")]
        [JsonRequired]
        public bool Continue { get; set; }

        [JsonProperty(PropertyName = "surveyFilePath")]
        public string SurveyFilePath { get; set; }

        [JsonProperty(PropertyName = "method")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public A2CUtilities.A2CMethod Method { get; set; }

        [JsonProperty(PropertyName = "scannerType")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ScannerType ScannerType { get; set; } = ScannerType.Cpp;

        [JsonProperty(PropertyName = "controlPointCaptureType")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ReferencePointType ControlPointCaptureType { get; set; }

        public A2CConfigResults(bool continueProcess, string surveyFilePath, A2CUtilities.A2CMethod method, ScannerType scannerType, ReferencePointType referencePointType)
        {
            Continue = continueProcess;
            SurveyFilePath = surveyFilePath;
            Method = method;
            ScannerType = scannerType;
            ControlPointCaptureType = referencePointType;
        }

        /// <summary>
        /// Returns false when the results are missing. The survey file is checked for reading only
        /// when Continue is true; with Continue false, any path passes, even an empty one. On
        /// success errorMessage is cleared to empty.
        /// </summary>
        public static bool Validate(A2CConfigResults results, out string errorMessage)
        {
            if (results == null)
            {
                errorMessage = "No options defined in the A2C Config Tool report file.";
                return false;
            }

            // Short-circuit order matters here: when Continue is false the file check never runs,
            // and errorMessage is then set by the assignment further down.
            if (results.Continue && !Utilities.FileHandling.FileUtilities.ValidateFileForReading(results.SurveyFilePath, "A2C survey", out errorMessage))
            {
                return false;
            }

            errorMessage = "";
            return true;
        }
    }
}
