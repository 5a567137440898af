using GarviTor.PDAL;
using Newtonsoft.Json.Linq;

namespace GarviTor.Tools.FloorFinder.Common;

/// <summary>
/// A class to handle the creation of the PDAL json file to convert point clouds to a slice
/// </summary>
public class SliceToLazJson
{
    /// <summary>
    /// Creates the PDAL json to convert a laz file to another layz file which fits various parameters
    /// </summary>
    /// <param name="jsonFilePath">The path to the json file to create</param>
    /// <param name="lazFilePathIn">The path to the input laz file</param>
    /// <param name="minX">The minimum X (after transforming) for the horizontal crop</param>
    /// <param name="maxX">The maximum X (after transforming) for the horizontal crop</param>
    /// <param name="yawAngle">The yaw angle to transform the laz file</param>
    /// <param name="scannerOrFloorHeight">The height of the scanner or floor (either can be specified as can both)</param>
    /// <param name="heightToSubtract">A height to subtract from the z values coming out of the pipeline</param>
    /// <param name="sliceCentreOffset">The offset from the scanner or floor height to the centre of the slice</param>
    /// <param name="sliceThickness">The floor thickness to slice</param>
    /// <param name="reduceNoise">Whether to reduce the noise in the output</param>
    /// <param name="makeSquare">Whether to rotate the floor so it is horizontal (optimal for viewing, not for making TIFs)</param>
    /// <param name="lazFilePathOut">The path to the output laz file</param>
    /// <param name="errorMessage">An error message should there be a problem</param>
    /// <returns>Whether the json was successfully written</returns>
    public static bool CreateJson(string jsonFilePath, string lazFilePathIn, double minX, double maxX, double yawAngle, double scannerOrFloorHeight,
        double? heightToSubtract, double sliceCentreOffset, double sliceThickness, bool reduceNoise, bool makeSquare,
        string lazFilePathOut, out string errorMessage)
    {
        // top of the slice
        double topSlice = scannerOrFloorHeight + sliceCentreOffset + sliceThickness / 2.00;

        // bottom of the slice
        double bottomSlice = scannerOrFloorHeight + sliceCentreOffset - sliceThickness / 2.00;

        // Stage order matters: the optional rotation comes before the crop, so minX/maxX and slice
        // heights apply in the rotated frame.
        List<JObject> outputStages = new List<JObject>();
        if (makeSquare)
        {
            outputStages.Add(PdalStageObjects.RotateAroundZ(yawAngle));
        }
        // The Z band runs from scannerOrFloorHeight + sliceCentreOffset - sliceThickness/2 to +
        // sliceThickness/2; e.g. height 3, offset 1.2, thickness 0.4 keeps 4.0 to 4.4.
        outputStages.AddRange(PdalStageObjects.HorizontalCrop2D(minX, maxX,bottomSlice, topSlice));
        if(reduceNoise)
            outputStages.AddRange(PdalStageObjects.ReduceNoise());
        // Z is lowered only after cropping and noise reduction, so the crop uses the original
        // heights.
        if (heightToSubtract != null) outputStages.Add(PdalStageObjects.Translate(0, 0, -heightToSubtract.GetValueOrDefault()));
        // Sorting by time and writing always come last, after all filtering.
        outputStages.Add(PdalStageObjects.SortByTime());
        outputStages.Add(PdalStageObjects.WriteToLaz(lazFilePathOut));

        return PdalStageObjects.WriteStagesToFile(jsonFilePath, lazFilePathIn, outputStages, out errorMessage);
    }
}
