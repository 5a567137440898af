/*
 * Wraps LASZFileReadWrite for the processing stages. It reads whole or sectioned clouds and
 * rejects empty results, writes LAZ files in ascending GPS-time order, and emits per-stage debug
 * raster and point-cloud files. It also rewrites the input cloud with replacement colours. Every
 * method except WriteDebugs returns false with an error message; WriteDebugs only logs warnings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZFiles;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PointClouds;
using GarviTor.Tools.Flash.Common.Flash;
using GarviTor.General.Comparers;
using GarviTor.General.Extensions;
using GarviTor.General.Logging;
using laszip.net;

#nullable enable
namespace GarviTor.Tools.Flash.Common.IO
{
    public static class FlashPointCloudReadWrite
    {
        /// <summary>
        /// A read that succeeds but yields no points is reported as a failure.
        /// </summary>
        public static bool ReadPointCloud<T>(string path, ref T reader, out laszip_header header, out string errorMessage, Action<string>? onProgressUpdate = null)
            where T : ILasPointReader
        {
            if (!LASZFileReadWrite.ReadLASZFile(path, reader, out header, out errorMessage, onProgressUpdate, "input"))
                return false;

            if (reader.Count < 1)
            {
                errorMessage = $"No points found in input file: {path}";
                return false;
            }

            return true;
        }

        /// <summary>
        /// The section list is passed straight through to ReadLASZFileSplits; the empty check below
        /// applies to the total point count, not to each section.
        /// </summary>
        public static bool ReadPointCloudSplits<T>(string path, List<(double Start, double End)> orderedNonOverlappingSections, ref T reader, out laszip_header header,
            out List<int>[] sectionIndices, out List<int>? otherIndices, out string errorMessage, Action<string>? onProgressUpdate = null) where T : ILasPointReader
        {
            if (!LASZFileReadWrite.ReadLASZFileSplits(path, reader, orderedNonOverlappingSections, out header, out sectionIndices, out otherIndices, out errorMessage, onProgressUpdate))
                return false;

            if (reader.Count < 1)
            {
                errorMessage = $"No points found in input file: {path}";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Produces up to two independent outputs, chosen by OutputDebugRasters and
        /// OutputDebugPointClouds. Each output replaces the file name of
        /// DebugPointCloudFileOutPath, giving {scanName}_{stageName}_Raster and
        /// {scanName}_{stageName}. Failures are logged and never stop the caller.
        /// </summary>
        public static void WriteDebugs(Logger logger, FlashResults flashResults, FlashProcessorSettings flashProcessorSettings, string stageName, string scanName, laszip_header header)
        {
            if (flashProcessorSettings.OutputDebugRasters)
            {
                var pointCloudOutPath = flashProcessorSettings.DebugPointCloudFileOutPath.ReplaceFileName($"{scanName}_{stageName}_Raster");
                if (!flashResults.ReconstructRasterArray(out var debugPointCloud, out var error))
                    logger.Warning(error);
                else
                {
                    // The raster debug cloud is written whole, in its stored order and with colour.
                    // The null-forgiving dereference runs only when reconstruction has succeeded.
                    var pointIndicesToWrite = Enumerable.Range(0, debugPointCloud!.XValues.Length).ToArray();
                    if (!WritePointCloudLaz(logger, pointCloudOutPath, debugPointCloud, header, true, ref pointIndicesToWrite, out error))
                        logger.Warning(error);
                }
            }

            if (flashProcessorSettings.OutputDebugPointClouds)
            {
                var pointCloudOutPath = flashProcessorSettings.DebugPointCloudFileOutPath.ReplaceFileName($"{scanName}_{stageName}");

                if (!flashResults.ReconstructArray(out var debugPointCloud, out var error))
                {
                    logger.Warning(error);
                    return;
                }

                // The plain debug cloud is written uncoloured, using the indices
                // GeneratePointIndices picks from the reconstructed data.
                var pointIndicesToWrite = FlashProcessorUtilities.GeneratePointIndices(debugPointCloud!);
                if (!WritePointCloudLaz(logger, pointCloudOutPath, debugPointCloud!, header, false, ref pointIndicesToWrite, out error))
                    logger.Warning(error);
            }
        }

        /// <summary>
        /// Sorts the caller's index array in place by GpsTime, so the caller sees the new order
        /// through the ref parameter. For example, indices [0,1,2] with GpsTime [5,1,3] become
        /// [1,2,0]. The computed range from the write is discarded.
        /// </summary>
        public static bool WritePointCloudLaz(Logger logger, string? filePath, PointCloudData pointCloudData, laszip_header header, bool isColoured, ref int[] sortedIndicesToWrite,
            out string errorMessage)
        {
            logger.Info($"Writing {Path.GetFileName(filePath)}...");
            var now = DateTime.Now;
            Array.Sort(sortedIndicesToWrite, new DoubleArrayAscendingComparer(pointCloudData.GpsTime));
            var computedRange = (ThreeDRange?)null;
            if (!LASZFileReadWrite.WriteLASZFile(filePath, pointCloudData, sortedIndicesToWrite, header, isColoured, out errorMessage, out computedRange))
                return false;

            logger.Info($"Write complete. {now.FormatProcessingTime("Elapsed time")}, {sortedIndicesToWrite.Length:n0} points");
            return true;
        }

        /// <summary>
        /// Copies PointCloudFileInPath to filePath, keeping the points listed in indicesToWrite and
        /// replacing each one's first three colour components with colourData[i].
        /// </summary>
        public static bool ReadWriteLazReplaceColour(string filePath, Logger logger, FlashProcessorSettings flashProcessorSettings, ushort[][] colourData, int[] indicesToWrite, out string errorMessage)
        {
            logger.Info($"Writing {Path.GetFileName(filePath)}...");
            var nextColourIndex = 0;
            laszip_point ReplaceColour(int i, laszip_point x)
            {
                // The check expects the callback in the same order as indicesToWrite, once per
                // listed index; for example, [2,5] should arrive as i=2 then i=5. A mismatch is
                // only logged, and the colour still comes from colourData[i].
                if (indicesToWrite[nextColourIndex] != i)
                {
                    logger.Warning($"There is an indexing mismatch during writes. Static scan index is {indicesToWrite[nextColourIndex]} but las index is {i}");
                }

                try
                {
                    // Exactly three elements are copied, so colourData[i] and x.rgb must each hold
                    // at least three; any copy error is rethrown wrapped with context.
                    Array.Copy(colourData[i], x.rgb, 3);
                }
                catch (Exception e)
                {
                    throw new Exception("Colour data indexing error", e);
                }

                nextColourIndex++;
                return x;
            }

            return LASZFileReadWrite.ReadAndWriteSortedPointsToLASZFile(flashProcessorSettings.PointCloudFileInPath, filePath, indicesToWrite.ToList(),
                (Func<int, laszip_point, laszip_point>)ReplaceColour, true, out errorMessage, logger.Info);
        }
    }
}
