/*
 * Flashes a single static scan file. It reads the input cloud, and a second full cloud when one is
 * given, runs the flash stages and rebuilds the result as a point array. It can then trim the
 * points by distance from the scanner and write LAZ and structured E57 output. A failing read,
 * reconstruction or write returns false with its error message, and the later steps are skipped.
 */
using GarviTor.E57.CSWrapper;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LASZFiles;
using GarviTor.General.Extensions;
using GarviTor.Tools.Flash.Common.Flash;
using GarviTor.Tools.Flash.Common.IO;
using laszip.net;
using System.IO;

using GarviTor.General.Logging;
using GarviTor.Maths.Statistics;

using PointCloudData = GarviTor.Spatial.PointCloudData;

namespace GarviTor.Tools.Flash.Common
{
    public class FlashSingleStaticScanInput : FlashProcessor
    {
        public FlashSingleStaticScanInput(FlashProcessorSettings flashProcessorSettings, Logger logger) : base(flashProcessorSettings, logger)
        {
        }

        /// <summary>
        /// Returns true without writing anything when the range filter leaves no points, and also
        /// when neither WriteLaz nor WriteStructuredE57 is set.
        /// </summary>
        protected override bool Process(out string errorMessage)
        {
            var pointReader = new LasPointReaderArrayTimeAndIntensity();
            if (!FlashPointCloudReadWrite.ReadPointCloud(m_FlashProcessorSettings.PointCloudFileInPath, ref pointReader, out var headerOrg, out errorMessage, m_Logger.Info))
            {
                return false;
            }

            var scanOutputName = Path.GetFileNameWithoutExtension(m_FlashProcessorSettings.PointCloudFileOutPath);
            VelnonorFlash<LasPointReaderArrayTimeAndIntensity> velnonorFlashInit;
            // A full point cloud path selects the two-reader constructor, and the full cloud's
            // header is discarded, so the input cloud's header is used for every output.
            if (string.IsNullOrEmpty(m_FlashProcessorSettings.FullPointCloudFileInPath))
            {
                m_Logger.SkipLine();
                velnonorFlashInit = new VelnonorFlash<LasPointReaderArrayTimeAndIntensity>(pointReader, m_FlashProcessorSettings, m_Logger);
            }
            else
            {
                var fullPointReader = new LasPointReaderArrayTimeAndIntensity();
                if (!FlashPointCloudReadWrite.ReadPointCloud(m_FlashProcessorSettings.FullPointCloudFileInPath, ref fullPointReader,
                    out var _, out errorMessage, m_Logger.Info))
                {
                    return false;
                }
                m_Logger.SkipLine();
                velnonorFlashInit = new VelnonorFlash<LasPointReaderArrayTimeAndIntensity>(pointReader, fullPointReader, m_FlashProcessorSettings, m_Logger);
            }
            var flashProcessor = velnonorFlashInit;
            // The per-stage debug callback is attached only when a debug flag is set, but the
            // final stage results go to WriteDebugs regardless.
            if (m_FlashProcessorSettings.OutputDebugPointClouds || m_FlashProcessorSettings.OutputDebugRasters)
            {
                flashProcessor.DebugStageResults = (stageResults, stageName) =>
                {
                    FlashPointCloudReadWrite.WriteDebugs(m_Logger, stageResults, m_FlashProcessorSettings, stageName, scanOutputName, headerOrg);
                };
            }
            // A null PointDistanceExtents leaves the flash processor's own range untouched.
            if (m_FlashProcessorSettings.PointDistanceExtents != null) flashProcessor.Range = m_FlashProcessorSettings.PointDistanceExtents;
            flashProcessor.Run(out var stageResults);
            FlashPointCloudReadWrite.WriteDebugs(m_Logger, stageResults, m_FlashProcessorSettings, "Final", scanOutputName, headerOrg);
            if (!stageResults.ReconstructArray(out var pointCloudData, out errorMessage))
            {
                return false;
            }
            var indexList = FlashProcessorUtilities.GeneratePointIndices(pointCloudData);

            // Filtering needs ScannerPosition because distances are measured from it; without one,
            // every reconstructed point is kept. An empty result counts as success because
            // FilterByRange has already logged a warning.
            if (m_FlashProcessorSettings.PointDistanceExtents != null && m_FlashProcessorSettings.ScannerPosition != null)
            {
                FlashProcessorUtilities.FilterByRange(m_FlashProcessorSettings.PointDistanceExtents, m_FlashProcessorSettings.ScannerPosition, pointCloudData, m_Logger, ref indexList, out _);
                if (indexList.Length == 0)
                {
                    return true;
                }
            }
            
            // The LAZ and E57 outputs both get this path and the same filtered index list.
            var scanOutputPath = m_FlashProcessorSettings.PointCloudFileOutPath.ReplaceFileName(scanOutputName);
            if (m_FlashProcessorSettings.WriteLaz)
            {
                if (!FlashPointCloudReadWrite.WritePointCloudLaz(m_Logger, scanOutputPath, pointCloudData, headerOrg,
                        false, ref indexList, out errorMessage))
                {
                    return false;
                }
            }
            

            // Without a scanner position the scan was flashed from the origin, so that is its pose.
            var poseData = m_FlashProcessorSettings.ScannerPosition == null ? new PoseData() : new PoseData(m_FlashProcessorSettings.ScannerPosition[0],
                m_FlashProcessorSettings.ScannerPosition[1], m_FlashProcessorSettings.ScannerPosition[2]);
            if (m_FlashProcessorSettings.WriteStructuredE57)
            {
                var staticScanInfo = new DataFiles.Files.StaticScanInfo()
                {
                    StaticScanFilePath = scanOutputPath,
                    ScanPose = poseData
                };
                // The E57 writer receives the filtered indices with their count and the pose built
                // from the scanner position.
                if (!FlashE57Writes.WriteE57Static(m_FlashProcessorSettings, new E57PointCloudData(pointCloudData),
                        indexList, indexList.Length, staticScanInfo, m_Logger,
                        out _, out errorMessage, true))
                {
                    return false;
                }
            }


            m_Logger.SkipLine();
            return true;
        }
    }
}
