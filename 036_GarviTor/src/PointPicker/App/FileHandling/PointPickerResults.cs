using Newtonsoft.Json;

namespace GarviTor.PointPicker.App.FileHandling;

/// <summary>
/// Results block of the output JSON. "continue" is required when deserialising; pointsFilePath may
/// be absent.
/// </summary>
public class PointPickerResults
{
    /// <summary>
    /// Continue using the point picked? 
    /// </summary>
    [JsonRequired, JsonProperty(PropertyName = "continue")]
    public bool Continue { get; set; }

    /// <summary>
    /// Final control points path
    /// </summary>
    [JsonProperty(PropertyName = "pointsFilePath")]
    public string PointsFilePath { get ; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    public PointPickerResults(bool continueProcess, string pointsFilePath)
    {
        Continue = continueProcess;
        PointsFilePath = pointsFilePath;
    }
}
