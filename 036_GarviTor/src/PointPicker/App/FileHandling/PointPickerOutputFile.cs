using GarviTor.Connect.Common;
using GarviTor.General;
using Newtonsoft.Json;

namespace GarviTor.PointPicker.App.FileHandling;

/// <summary>
/// Result file read by the calling workflow: fixed format metadata and whether to continue with the
/// chosen points file.
/// </summary>
public class PointPickerOutputFile
{
    /// <summary>
    /// Metadata for the JSON
    /// </summary>
    [JsonRequired, JsonProperty(PropertyName = "metadata")]
    public JsonMetadata Metadata { get; set; }

    /// <summary>
    /// Results from the point picker
    /// </summary>
    [JsonRequired, JsonProperty(PropertyName = "results") ]
    public PointPickerResults Results { get; set; }

    /// <summary>
    /// JSON format
    /// </summary>
    private const string s_Format = "point_picker_app_results";

    /// <summary>
    /// JSON version
    /// </summary>
    private const string s_Version = "1.0";

    /// <summary>
    /// JSON description
    /// </summary>
    private const string s_Description = "Point Picker App Results";

    /// <summary>
    /// Constructor
    /// </summary>
    public PointPickerOutputFile(string datasetName, bool continueProcess, string pointsFilePath)
    {
        //  Metadata object
        Metadata = new JsonMetadata(s_Format, s_Version, datasetName, s_Description);

        //  Results object
        Results = new PointPickerResults(continueProcess, pointsFilePath);
    }

    /// <summary>
    /// Write the JSON string data to the file. Returns true if the file has been successfully written to
    /// </summary>
    /// <param name="filePath">File path to write the data to</param>
    /// <param name="errorMessage">Error description if there has been a failure to write the file</param>
    /// <returns>True if the file is successfully written to</returns>
    public bool WriteToFile(string filePath, out string errorMessage)
    {
        // Returns false with errorMessage set when the write fails; nothing is thrown.
        return General.JsonUtilities.JsonFileIO<PointPickerOutputFile>.WriteToFile(filePath, this, 
            "Point picker results file", out errorMessage);
    }
}
