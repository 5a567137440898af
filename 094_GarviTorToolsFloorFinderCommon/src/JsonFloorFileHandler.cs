using GarviTor.General.JsonUtilities;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using Newtonsoft.Json;

namespace GarviTor.Tools.FloorFinder.Common;

/// <summary>
/// A class to handle the reading and writing of floor files in JSON format. PLease consult the schema contained in the FloorFileHandler README.md
/// </summary>
public class JsonFloorFileHandler
{
    /// <summary>
    /// Default distances in metres-equivalent units used when a caller gives no explicit floor or
    /// ceiling offset.
    /// </summary>
    public static double DefaultFloorOffset => 1.0;
    /// <summary>
    /// Used as the ceiling offset by WriteFloorBasedSlicesToFile, which takes no ceilingOffset
    /// argument.
    /// </summary>
    public static double DefaultCeilingOffset => 1.0;

    /// <summary>
    /// Writes floor information to a file using the given parameters
    /// </summary>
    /// <param name="filePath">The path to the file to write</param>
    /// <param name="floorTopCentreBottoms">All of the floor information</param>
    /// <param name="yaw">The estimated yaw of the scan</param>
    /// <param name="sliceThickness">The thickness that the floor should be sliced at</param>
    /// <param name="outputFiles">The outputs that were generated (tifs, segmented files)</param>
    /// <param name="outputFolder">The folder containing output files</param>
    /// <param name="errorMessage">An error message should there be a problem</param>
    /// <returns>Whether the file was successfully written</returns>
    private static bool WriteToFile(string filePath, Dictionary<string, FloorInformation> floorTopCentreBottoms, double yaw, double sliceThickness, Dictionary<string, List<string>> outputFiles, string outputFolder, out string errorMessage)
    {
        errorMessage = "";
        // An empty or null dictionary fails here before any path checks, so no folder is created
        // for an empty result.
        if (floorTopCentreBottoms.IsNullOrEmpty())
        {
            errorMessage = "No floor information to write.";
            return false;
        }

        // Path validation and folder creation both run before the file is opened, so a failure
        // leaves no partial file behind.
        if (!FileUtilities.ValidateFilePath(filePath, "floor", ref errorMessage))
            return false;
        if (!FolderUtilities.CreateFolderForFile(filePath, "floor", out errorMessage))
            return false;

        // Only Top, Bottom, Centre and SliceCentre are read from the input; Height and slice
        // bounds are derived here. E.g. SliceCentre 2.5 with sliceThickness 0.4 gives SliceBottom
        // 2.3 and SliceTop 2.7.
        var infoList = floorTopCentreBottoms.Select(x =>
        {
            var floorInfo = new FloorInformation()
            {
                Name = x.Key,
                Top = x.Value.Top,
                Bottom = x.Value.Bottom,
                Centre = x.Value.Centre,
                Height = x.Value.Top - x.Value.Bottom,
                SliceTop = x.Value.SliceCentre + sliceThickness / 2.0,
                SliceBottom = x.Value.SliceCentre - sliceThickness / 2.0,
                SliceCentre = x.Value.SliceCentre,
                SliceHeight = sliceThickness
            };
            // Floors without an entry in outputFiles keep OutputPaths null, which is serialized as
            // null rather than omitted.
            if (outputFiles != null && outputFiles.ContainsKey(x.Key))
            {
                floorInfo.OutputPaths = outputFiles[x.Key];
            }

            return floorInfo;
        }).ToList();
        var writeContents = new FloorFileContents()
        {
            Yaw = yaw,
            Floors = infoList,
            OutputDir = outputFolder
        };

        // write the json
        using var file = File.CreateText(filePath);
        // File.CreateText overwrites any existing file at this path.
        JsonSerializer serializer = new JsonSerializer();
        // All doubles, including yaw, are written rounded to 4 decimal places.
        serializer.Converters.Add(new DoubleJsonConverter(4)); // Set the ROUNDING PRECISION here to 4 for 4 decimal places
        serializer.Formatting = Formatting.Indented;
        serializer.Serialize(file, writeContents);
        return true;
    }

    /// <summary>
    /// Writes an output floor files where the floor is defined as a centre height based on floor offset and ceiling offset
    /// </summary>
    /// <param name="filePath">The path to the file to write</param>
    /// <param name="floorCentres">The centre of the floor per floor name (from V-D or equal)</param>
    /// <param name="floorOffset">The offset to add to the centre to get the floor of the height</param>
    /// <param name="ceilingOffset">The offset to add to the centre to get the ceiling of the floor height</param>
    /// <param name="yaw">Yaw of the slice</param>
    /// <param name="sliceThickness">The thickness that the floor should be sliced at</param>
    /// <param name="sliceCentreOffset">The offset to the centre of the floor for the slice centre</param>
    /// <param name="outputFiles">The outputs that were generated (tifs, segmented files)</param>
    /// <param name="outputFolder">The folder containing output files</param>
    /// <param name="errorMessage">An error message should there be a problem</param>
    /// <returns>Whether the file was successfully written</returns>
    public static bool WriteCentreBasedSlicesToFile(string filePath, Dictionary<string, double> floorCentres, double floorOffset, double ceilingOffset, double yaw, double sliceThickness, double sliceCentreOffset, Dictionary<string, List<string>> outputFiles, string outputFolder, out string errorMessage)
    {
        errorMessage = "";
        // Null or empty centres fail early with their own message; WriteToFile would otherwise
        // report the same text.
        if (floorCentres.IsNullOrEmpty())
        {
            errorMessage = "No floor information to write.";
            return false;
        }
        // Bottom and Top straddle the centre by the two offsets. E.g. centre 10, floorOffset 1,
        // ceilingOffset 1.5 gives Bottom 9 and Top 11.5; the slice centre is measured from the
        // centre, not the bottom.
        var dicts = floorCentres.Select(x =>
        {
            var floorInfo = new FloorInformation()
            {
                Top = x.Value + ceilingOffset,
                Bottom = x.Value - floorOffset,
                Centre = x.Value,
                SliceCentre = x.Value + sliceCentreOffset
            };
            return new KeyValuePair<string, FloorInformation>(x.Key, floorInfo);
        }).ToDictionary(x => x.Key, x => x.Value);
        return WriteToFile(filePath, dicts, yaw, sliceThickness, outputFiles, outputFolder, out errorMessage);
    }

    /// <summary>
    /// Writes an output floor files where the floor is defined as a centre height and floor height
    /// </summary>
    /// <param name="filePath">The path to the file to write</param>
    /// <param name="floorCentres">The centre of the floor per floor name</param>
    /// <param name="floorHeights">The height of the floor per floor name</param>
    /// <param name="yaw">Yaw of the slice</param>
    /// <param name="sliceThickness">The thickness that the floor should be sliced at</param>
    /// <param name="sliceCentreOffset">The offset to the centre of the floor for the slice centre</param>
    /// <param name="outputFiles">The outputs that were generated (tifs, segmented files)</param>
    /// <param name="outputFolder">The folder containing output files</param>
    /// <param name="errorMessage">An error message should there be a problem</param>
    /// <returns>Whether the file was successfully written</returns>
    public static bool WriteFloorBasedSlicesToFile(string filePath, Dictionary<string, double> floorCentres, Dictionary<string, double> floorHeights, double yaw, double sliceThickness, double sliceCentreOffset, Dictionary<string, List<string>> outputFiles, string outputFolder, out string errorMessage)
    {
        errorMessage = "";
        if (floorCentres.IsNullOrEmpty())
        {
            errorMessage = "No floor centre information to write.";
            return false;
        }

        // Both dictionaries must be non-empty, but their keys need not match; see the filter
        // below.
        if (floorHeights.IsNullOrEmpty())
        {
            errorMessage = "No floor height information to write.";
            return false;
        }

        // Here the bottom comes from floorHeights, the top is centre plus DefaultCeilingOffset,
        // and the slice centre is measured from the floor height. E.g. centre 10, height 8.5,
        // offset 1.2 gives Bottom 8.5, Top 11, SliceCentre 9.7.
        var dicts = floorCentres.Select(x =>
        {
            // Names present in floorCentres but missing from floorHeights stay null and are
            // dropped by the Where filter; if none match, WriteToFile fails with "No floor
            // information to write."
            FloorInformation floorInfo = null;
            if (floorHeights.ContainsKey(x.Key))
                floorInfo = new FloorInformation()
                {
                    Top = x.Value + DefaultCeilingOffset,
                    Bottom = floorHeights[x.Key],
                    Centre = x.Value,
                    SliceCentre = floorHeights[x.Key] + sliceCentreOffset
                };
            return new KeyValuePair<string, FloorInformation>(x.Key, floorInfo);
        }).Where(x => x.Value != null).ToDictionary(x => x.Key, x => x.Value);
        return WriteToFile(filePath, dicts, yaw, sliceThickness, outputFiles, outputFolder, out errorMessage);
    }

    #region Private classes to write files

    /// <summary>
    /// A class to handle the top level outputs of a floor file, including yaw and floor information
    /// </summary>
    private class FloorFileContents
    {
        /// <summary>
        /// The JSON property names define the file schema; renaming them changes the output format
        /// read by consumers.
        /// </summary>
        [JsonProperty(PropertyName = "yaw")] public double Yaw {get;set;}

        [JsonProperty(PropertyName = "floors")] public List<FloorInformation> Floors { get; set; }

        [JsonProperty(PropertyName = "outputDir")] public string OutputDir { get; set; }
    }

    /// <summary>
    /// A class holding the heights, slice and outputs of a single floor
    /// </summary>
    private class FloorInformation
    {
        /// <summary>
        /// Name is set only in WriteToFile from the dictionary key.
        /// </summary>
        [JsonProperty(PropertyName = "name")] public string Name { get; set; }

        [JsonProperty(PropertyName = "top")] public double Top { get; set; }

        [JsonProperty(PropertyName = "bottom")]
        public double Bottom { get; set; }

        [JsonProperty(PropertyName = "centre")]
        public double Centre { get; set; }

        [JsonProperty(PropertyName = "height")]
        public double Height { get; set; }

        [JsonProperty(PropertyName = "sliceTop")]
        public double SliceTop { get; set; }

        [JsonProperty(PropertyName = "sliceBottom")]
        public double SliceBottom { get; set; }

        [JsonProperty(PropertyName = "sliceCentre")]
        public double SliceCentre { get; set; }

        [JsonProperty(PropertyName = "sliceHeight")]
        public double SliceHeight { get; set; }

        [JsonProperty(PropertyName = "outputPaths")]
        public List<string> OutputPaths { get; set; }
    }
    #endregion
}
