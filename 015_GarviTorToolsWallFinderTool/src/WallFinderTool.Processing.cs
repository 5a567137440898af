#nullable enable

using GarviTor.Licensing;
using GarviTor.Tools.WallVoxelFinder.Common;

namespace GarviTor.Tools.WallFinder.Tool
{
    public partial class WallFinderTool
    {
        #region Processing
        /// <summary>
        /// Checks the licence (Main does not go through RunCommandLine), then classifies the wall
        /// voxels of the scan cloud and writes the coloured cloud.
        /// </summary>
        protected override bool ProcessData(out string errorMessage)
        {
            if (!CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage))
            {
                errorMessage = "Cannot process due to licensing issue: " + errorMessage;
                return false;
            }

            return new WallFinderCalcs(ProgressUpdater).FindWalls(ScanPointCloudFile, ZebTrajectoryFile, ClassifiedPointCloudFile,
                Extents, CubeSize, PopulatedThreshold, StackCount, VerticalThreshold, out errorMessage);
        }
        #endregion
    }
}
