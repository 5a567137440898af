using GarviTor.PDAL;

namespace GarviTor.Tools.FloorFinder.Common;

/// <summary>
/// A class to handle making a json file to convert point cloud to a gtif using PDAL
/// </summary>
public class LazToGtiffJson
{
    /// <summary>
    /// Builds a single GeoTIFF output stage at the given resolution, reading from lazFilePath.
    /// </summary>
    public static bool CreateJson(string jsonFilePath, string lazFilePath, double resolutionInMetres,string outputPath, out string errorMessage)
    {
        var outputStage = PdalStageObjects.ConvertToTiff(resolutionInMetres, outputPath);
        return PdalStageObjects.WriteStageToFile(jsonFilePath, lazFilePath, outputStage, out errorMessage);
    }
}
