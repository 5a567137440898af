/*
 * Writes, but does not run, a PDAL pipeline JSON file that reads the input LAZ, keeps one point
 * per voxel of the given size, and writes a compressed LAZ output.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

namespace GarviTor.PDAL.Functions
{
    public class DecimateWithVoxelsJson
    {
        public static bool CreateJson(string jsonFilePath, string lazFileInPath, double voxelSize,
            string lazFileOutPath, out string errorMessage)
        {
            var listOfStages = new List<JObject> { PdalStageObjects.DecimateWithVoxels(voxelSize) };
            listOfStages.Add(PdalStageObjects.WriteToLaz(lazFileOutPath));
            return PdalStageObjects.WriteStagesToFile(jsonFilePath, lazFileInPath, listOfStages, out errorMessage);
        }
    }
}
