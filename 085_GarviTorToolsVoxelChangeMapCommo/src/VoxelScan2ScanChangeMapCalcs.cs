/*
 * Runs the scan-to-scan variant of the voxel change map. CompareMaps recolours the cloud being
 * classified against another scan, and WriteOutputData writes only the coloured cloud.
 */
using System;
using System.Collections.Generic;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.VoxelMaps;
using laszip.net;

namespace GarviTor.Tools.VoxelChangeMap.Common
{
    public class VoxelScan2ScanChangeMapCalcs : VoxelChangeMapCalcsBase
    {
        /// <summary>
        /// When true, voxels that lost their points add no blue removed points to the output.
        /// </summary>
        private bool m_ExcludeRemovedVoxels;

        public VoxelScan2ScanChangeMapCalcs(Action<string> progressUpdater, bool excludeRemovedVoxels)
            : base(progressUpdater)
        {
            m_ExcludeRemovedVoxels = excludeRemovedVoxels;
        }

        protected override void CompareMaps(IndexedVoxelMap cloudToClassifyMap, IndexedVoxelMap otherCloudMap)
        {
            cloudToClassifyMap.CompareToReferenceMap(otherCloudMap, m_ExcludeRemovedVoxels);
        }

        protected override bool WriteOutputData(string classifiedPointCloudFile, List<PointCloudPoint> cloudDataPoints, laszip_header header, double scanStartTime, out string errorMessage)
        {
            // The writer's result and error message are returned unchanged.
            return LASZFileReadWrite.WriteColouredFileForViewer(classifiedPointCloudFile, cloudDataPoints, header, out errorMessage);
        }
    }
}
