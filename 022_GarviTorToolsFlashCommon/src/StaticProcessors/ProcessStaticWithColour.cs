/*
 * Colourises and writes static scans. ProcessStaticScan builds full-cloud point data from the
 * shared reader, then colourises the scan's sub-cloud from the centre images taken during the
 * static event. It maps the kept sub-cloud indices back to full-cloud indices and, if distance
 * extents are set, filters them by range from the static point. WriteLas then writes the kept
 * indices: it copies points unchanged from the input file when the given data has no RGB, or
 * rewrites the file with replaced colour. The reader, settings, image pose contents and logger are
 * base-class state shared by every scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.DataFiles.Files;
using GarviTor.E57.CSWrapper;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LASZFiles;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PointClouds;
using GarviTor.Spatial.Transformations;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Euclidean;
using Colourisation;
using Colouriser = Colourisation.Colouriser;
using Colourisation.Tools;
using GarviTor.Connect.Viewer;
using GarviTor.General.Extensions;
using GarviTor.Tools.Flash.Common.IO;

namespace GarviTor.Tools.Flash.Common.StaticProcessors
{
    public class ProcessStaticWithColour : ProcessStatic
    {
        public ProcessStaticWithColour(FlashProcessorSettings flashProcessorSettings, ColouriserProcessorSettings colouriserProcessorSettings, LasPointReaderArrayTimeAndIntensity reader, ImagePoseFileContents imagePoseFileContents, List<int>[] staticScansIndices, List<StaticEventProperties> staticEventProperties, Logger logger) :
            base(flashProcessorSettings, colouriserProcessorSettings, reader, imagePoseFileContents, staticScansIndices, staticEventProperties, logger)
        {

        }

        public override bool WriteLas(StaticScanInfo staticScanInfo, PointCloudData pointData,
            int[] indicesToWrite, out string errorMessage)
        {
            // Sorts in place, so the caller's array is reordered as well, and both write paths
            // receive ascending indices.
            Array.Sort(indicesToWrite);

            // No RGB means the points are copied from the input point cloud unchanged; otherwise
            // the colour-replacing writer gets the RGB array together with the kept indices.
            if (pointData.RGB == null)
            {
                m_Logger.Info($"Writing {Path.GetFileName(m_FlashProcessorSettings.PointCloudFileInPath)}...");
                // write out the kept points
                if (!LASZFileReadWrite.ReadAndWriteSortedPointsToLASZFile(m_FlashProcessorSettings.PointCloudFileInPath,
                        staticScanInfo.StaticScanFilePath, indicesToWrite.ToList(), out errorMessage,
                        (status) => m_Logger.Info(status)))
                    return false;
            }
            else
            {
                // write out the LAZ file with colour information
                if(!FlashPointCloudReadWrite.ReadWriteLazReplaceColour(staticScanInfo.StaticScanFilePath, m_Logger, m_FlashProcessorSettings, pointData.RGB, 
                       indicesToWrite, out errorMessage))
                   return false;
            }
            
            return true;
        }

        /// <summary>
        /// Every path returns true. If colourisation fails, the code falls back to all of the
        /// scan's indices uncoloured, and an empty indicesToWrite tells the caller there is nothing
        /// to write for this scan.
        /// </summary>
        protected override bool ProcessStaticScan(int[] staticScanIndices, StaticEventProperties staticEvent,
            ref StaticScanInfo scanInfo, out E57PointCloudData e57PointCloudData, out int[] indicesToWrite,
            out string errorMessage)
        {
            // prepare point cloud data
            e57PointCloudData = new E57PointCloudData()
            {
                XValues = m_Reader.XValues,
                YValues = m_Reader.YValues,
                ZValues = m_Reader.ZValues,
                GpsTime = m_Reader.GpsTime,
                Intensity = m_Reader.Intensity,
            };

            // Without a selected static image, colourisation is skipped entirely and every scan
            // index is kept.
            if (staticEvent.SelectedStaticImage != null)
            {
                // The sub-cloud is built in the order of staticScanIndices, so sub-cloud index i
                // stands for full-cloud index staticScanIndices[i].
                PointCloudUtilities.OrderedCloudToSubCloud(m_Reader.XValues, m_Reader.YValues, m_Reader.ZValues,
                    staticScanIndices, out var xVal, out var yVal, out var zVal);
                var staticPointCloudData = new PointCloudData()
                {
                    XValues = xVal,
                    YValues = yVal,
                    ZValues = zVal,
                };

                if (ColouriseStatic(m_ColouriserProcessorSettings, m_ImagePoseFileContents, staticEvent, m_Logger,
                        ref staticPointCloudData,
                        out indicesToWrite, out errorMessage))
                {
                    // Empty only when uncoloured points are removed and none were coloured. The
                    // early return skips the image details and the range filter.
                    if (indicesToWrite.Length == 0)
                    {
                        m_Logger.Warning(
                            "No points available to write. All uncoloured points have been removed. Moving to next scan.");
                        return true;
                    }

                    // Sized to the full cloud; entries for points that were not kept stay null.
                    e57PointCloudData.RGB = new ushort[e57PointCloudData.XValues.Length][];
                    for (int i = 0; i < indicesToWrite.Length; i++)
                    {
                        // The colour is read before the slot is overwritten, because the same
                        // array element is rewritten from a sub-cloud index into a full-cloud
                        // index. For example, with staticScanIndices [10, 11, 12] and kept sub
                        // index 2, the element becomes 12 and RGB[12] takes sub-cloud RGB[2].
                        var rgb = staticPointCloudData.RGB[indicesToWrite[i]];
                        indicesToWrite[i] = staticScanIndices[indicesToWrite[i]];
                        e57PointCloudData.RGB[indicesToWrite[i]] = rgb;
                    }

                    // Image details are recorded only when colourisation succeeded.
                    AppendImageDetails(staticEvent.SelectedStaticImage, ref scanInfo);
                }
                else
                    indicesToWrite = staticScanIndices;
            }
            else
                indicesToWrite = staticScanIndices;

            // filter by the point range, if required
            if (m_FlashProcessorSettings.PointDistanceExtents != null)
            {
                // Only the static point's position is used as the filter origin.
                var poseData = new PoseData(staticEvent.StaticPoint.X, staticEvent.StaticPoint.Y, staticEvent.StaticPoint.Z);
                // Narrows indicesToWrite to points within the configured distance extents of the
                // static point; it works on full-cloud indices, which is why the remapping above
                // must come first.
                FlashProcessorUtilities.FilterByRange(m_FlashProcessorSettings.PointDistanceExtents,
                    poseData.ToTranslationVector(), e57PointCloudData, m_Logger, ref indicesToWrite,
                    out var displacements);

                if (indicesToWrite.Length == 0)
                {
                    m_Logger.Warning(
                        "No points available to write. All points have been filtered by range. Moving to next scan.");
                    errorMessage = string.Empty;
                    return true;
                }
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// On any failure it returns false with keptIndices null. On success keptIndices hold
        /// sub-cloud indices, and pointCloudData.RGB is filled only at those positions.
        /// </summary>
        private bool ColouriseStatic(ColouriserProcessorSettings colouriserProcessorSettings,
            ImagePoseFileContents imagePoseFileContents, StaticEventProperties staticEvent, Logger logger,
            ref PointCloudData pointCloudData, out int[] keptIndices, out string errorMessage)
        {
            logger.Info("Colourising static scan...");
            var startTime = DateTime.Now;

            // find image indices within the time range of the static event
            var imageIndicesTimeRange = FlashProcessorUtilities
                .FindImageIndicesInStaticScanPeriod(imagePoseFileContents, staticEvent.StaticTimePeriod).ToArray();

            // only get image poses if they are central images
            if (!FlashProcessorUtilities.GetImagePosesOfType(imagePoseFileContents.ImagePoseData, imageIndicesTimeRange,
                    ImageType.Centre, out var imagePoses))
            {
                // Reached when no centre-type image pose falls inside the static event's time
                // period.
                keptIndices = null;
                errorMessage =
                    "Could not find suitable images during the stationary period - colourisation will not be performed";
                return false;
            }

            // prepare colourise
            var imageDirectory = FlashProcessorUtilities.GetImageDirectory(imagePoseFileContents, colouriserProcessorSettings);

            // Generate a Mask using a static image
            GetMask(staticEvent.SelectedStaticImage, logger, out var mask);

            Colouriser.SpatialColouriser colouriser;
            Matrix<double> cameraCalibration;
            Colouriser.ColouriserResults results = default;

            // Only a ColouriserException from construction is turned into a false result; other
            // exceptions propagate.
            try
            {
                colouriser = new Colouriser.SpatialColouriser(imageDirectory, imagePoses, pointCloudData.XValues,
                    pointCloudData.YValues, pointCloudData.ZValues, logger.Trace);
            }
            catch (ColouriserException exception)
            {
                errorMessage = exception.Message;
                keptIndices = null;
                return false;
            }

            // Add colourisation mask to the colouriser
            if (mask != null)
                colouriser.SetMask(mask.Vertices.Select(x => (x.X, x.Y)));

            // get camera calibration
            if (!imagePoseFileContents.MetaData.GetCameraCalibrationMatrix(out cameraCalibration, out errorMessage))
            {
                keptIndices = null;
                return false;
            }

            // The calibration matrix must be set before Colourise runs, which is why a calibration
            // failure aborts first.
            colouriser.SetCameraCalibrationMatrix(cameraCalibration);
            // A fixed maximum range of 100.0, independent of the PointDistanceExtents range filter
            // applied later.
            colouriser.SetMaxRange(100.0);

            // colourise
            if (!colouriser.Colourise(out results, out errorMessage))
            {
                keptIndices = null;
                return false;
            }

            // see if any point should be removed
            keptIndices = colouriserProcessorSettings.RemoveUncolouredPoints
                ? results.RetrieveIndicesOfColouredPoints().ToArray()
                : FlashProcessorUtilities.GeneratePointIndices(pointCloudData);
            // Sized to the sub-cloud; entries outside keptIndices remain null.
            pointCloudData.RGB = new ushort[pointCloudData.XValues.Length][];
            foreach (var pointIndex in keptIndices)
            {
                pointCloudData.RGB[pointIndex] = new ushort[3];
                // Copies the first three components into a freshly allocated array, so
                // pointCloudData does not share arrays with the results.
                Array.Copy(results.RetrieveRGB(pointIndex), pointCloudData.RGB[pointIndex], 3);
            }

            logger.Info($"Colourisation complete. {startTime.FormatProcessingTime("Elapsed time")}");
            // Compares the kept count with the colouriser's total point count; when uncoloured
            // points are kept, the two counts match.
            logger.Trace($"{keptIndices.Length:n0} out of {results.PointCount:n0} points have been coloured.");
            if (colouriserProcessorSettings.RemoveUncolouredPoints)
                logger.Trace("Uncoloured points have been removed.");
            else
                logger.Trace("Uncoloured points have been kept.");

            return true;
        }
    }
}
