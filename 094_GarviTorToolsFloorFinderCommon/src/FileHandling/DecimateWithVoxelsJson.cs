/*
 * Builds a PDAL pipeline that voxel-decimates the input point cloud and writes the result to a LAZ
 * file, saving it as JSON through PdalStageObjects.WriteStagesToFile and returning that call's
 * success flag and error message.
 */
using GarviTor.PDAL;
using System.Collections.Generic;

namespace GarviTor.Tools.FloorFinder.Common.FileHandling
{
    public class DecimateWithVoxelsJson
    {
        public static bool CreateJson(string jsonFilePath, string pointCloudFilePathIn, double decimation, string pointCloudFilePathOut, out string errorMessage)
        {
            List<Newtonsoft.Json.Linq.JObject> stages = new List<Newtonsoft.Json.Linq.JObject>()
            {
                PdalStageObjects.DecimateWithVoxels(decimation),
                PdalStageObjects.WriteToLaz(pointCloudFilePathOut)
            };

            return PdalStageObjects.WriteStagesToFile(jsonFilePath, pointCloudFilePathIn, stages, out errorMessage);
        }
    }
}
