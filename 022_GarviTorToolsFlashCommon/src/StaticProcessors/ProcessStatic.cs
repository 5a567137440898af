/*
 * Turns the point indices grouped into static scans into one point cloud per scan, and writes each
 * cloud as LAZ or E57. Callers call ProcessNextStatic repeatedly, possibly from several threads; a
 * shared atomic counter gives each call the next unclaimed scan. The concrete subclass's
 * ProcessStaticScan runs a flash from the scan position and reconstructs the points. It can colour
 * them from a panoramic image and a mask, flag invalid grid cells for structured E57, and apply a
 * range filter. The caller then writes the result with WriteLas or WriteE57, using the
 * StaticScanInfo filled in during processing (file path, scan pose, image details).
 */
namespace GarviTor.Tools.Flash.Common.StaticProcessors
{
    using E57.CSWrapper;
    using DataFiles.Files;
    using General;
    using General.Extensions;
    using General.Logging;
    using OpenCvSharp;
    using Spatial.DataStructures;
    using IO;
    using Flash;
    using Spatial;
    using global::Colourisation.Tools;
    using MathNet.Spatial.Euclidean;
    using Spatial.LASZFiles;
    using Spatial.PointClouds;
    using Spatial.Transformations;
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using MathNet.Numerics.LinearAlgebra;
    using System.Collections.Generic;
    using Vision.Calibration;
    using static Connect.Viewer.ConnectImagePoseFile;

#pragma warning disable 1591

    /// <summary>
    /// Holds the inputs and the scan counter that all statics share, and leaves the per-scan
    /// processing and the LAS writing to subclasses.
    /// </summary>
    public abstract class ProcessStatic
    {
        protected readonly FlashProcessorSettings m_FlashProcessorSettings;
        protected readonly ColouriserProcessorSettings m_ColouriserProcessorSettings;
        protected readonly LasPointReaderArrayTimeAndIntensity m_Reader;
        protected readonly ImagePoseFileContents m_ImagePoseFileContents;
        /// <summary>
        /// Holds one list of point indices per static. Its length sets CountOfStatics, and the same
        /// position selects the matching entry in m_StaticEventProperties.
        /// </summary>
        protected readonly List<int>[] m_StaticScansIndices;
        /// <summary>
        /// Indexed with the same scan index as m_StaticScansIndices, so it needs an entry for every
        /// static.
        /// </summary>
        protected readonly List<StaticEventProperties> m_StaticEventProperties;
        protected readonly Logger m_Logger;
        /// <summary>
        /// Set only when image pose contents were supplied; it stays null otherwise.
        /// </summary>
        protected readonly string m_ImageBasePath;

        /// <summary>
        /// Fixed at construction as the number of index lists. ProcessNextStatic stops handing out
        /// work once the counter reaches it.
        /// </summary>
        public int CountOfStatics { get; private set; }

        // Current index must be thread safe as processing can occur in parallel
        private int m_StaticIndex = -1;
        /// <summary>
        /// When null, WriteE57 uses the FlashE57Writes overload that takes the settings and logger.
        /// When set, the points go through this builder.
        /// </summary>
        public E57FileBuilderWrapper E57Writer { get; set; }

        public ProcessStatic(
            FlashProcessorSettings flashProcessorSettings,
            ColouriserProcessorSettings colouriserProcessorSettings,
            LasPointReaderArrayTimeAndIntensity reader,
            ImagePoseFileContents imagePoseFileContents,
            List<int>[] staticScansIndices,
            List<StaticEventProperties> staticEventProperties,
            Logger logger)
        {
            m_FlashProcessorSettings = flashProcessorSettings;
            m_ColouriserProcessorSettings = colouriserProcessorSettings;
            m_Reader = reader;
            m_ImagePoseFileContents = imagePoseFileContents;
            m_StaticScansIndices = staticScansIndices;
            m_StaticEventProperties = staticEventProperties;
            // Reads m_StaticScansIndices.Length, so the array of index lists must not be null.
            CountOfStatics = m_StaticScansIndices.Length;
            m_Logger = logger;
            // ProcessStaticFlashWithoutColour passes null here, so no image directory is looked up
            // for it.
            if (imagePoseFileContents != null)
            {
                m_ImageBasePath = FlashProcessorUtilities.GetImageDirectory(
                    m_ImagePoseFileContents,
                    m_ColouriserProcessorSettings);
            }
        }

        public abstract bool WriteLas(
            StaticScanInfo staticScanInfo,
            PointCloudData pointData,
            int[] indicesToWrite,
            out string errorMessage);

        /// <summary>
        /// Wraps the protected WriteE57 with timing. The call is virtual, so a subclass override
        /// runs. The elapsed time is logged only when the write succeeds.
        /// </summary>
        public bool WriteE57(
            StaticScanInfo staticScanInfo,
            E57PointCloudData pointData,
            int[] indicesToWrite,
            out E57ManifestScanInfo e57ManifestScanInfo,
            out string errorMessage)
        {
            var timer = System.DateTime.Now;
            // The public indicesToWrite becomes the trailing indicesToTranslate argument of the
            // protected overload.
            if (!WriteE57(staticScanInfo, pointData, out e57ManifestScanInfo, out errorMessage, indicesToWrite))
            {
                return false;
            }

            m_Logger.Info("Write complete. " + timer.FormatProcessingTime("Elapsed time"));

            return true;
        }

        /// <summary>
        /// Writes either all points or only the listed subset, through the configured builder if
        /// there is one.
        /// </summary>
        protected virtual bool WriteE57(
            StaticScanInfo staticScanInfo,
            E57PointCloudData pointData,
            out E57ManifestScanInfo e57ManifestScanInfo,
            out string errorMessage,
            int[] indicesToTranslate = null)
        {
            // A null index array means every point. For example, 1,000 points with null indices
            // give a count of 1,000, while a 250-entry index array gives 250.
            var indicesCount = (indicesToTranslate == null) ? pointData.XValues.Length : indicesToTranslate.Length;

            if (E57Writer == null)
            {
                if (!FlashE57Writes.WriteE57Static(
                        m_FlashProcessorSettings,
                        pointData,
                        indicesToTranslate,
                        indicesCount,
                        staticScanInfo,
                        m_Logger,
                        out e57ManifestScanInfo,
                        out errorMessage,
                        false))
                {
                    // Clears the out manifest on failure, so callers never receive a partial
                    // result.
                    e57ManifestScanInfo = null;
                    return false;
                }
            }
            else
            {
                if (!FlashE57Writes.WriteE57Static(
                        E57Writer,
                        m_FlashProcessorSettings,
                        pointData,
                        indicesToTranslate,
                        indicesCount,
                        staticScanInfo,
                        out e57ManifestScanInfo,
                        out errorMessage,
                        false))
                {
                    e57ManifestScanInfo = null;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false in two cases: all statics are already claimed (empty error message), or
        /// processing failed (with a message). Returns true with null outputs when the claimed scan
        /// had nothing to write, so the caller should skip it and call again. Returns true with
        /// data when the scan is ready to write.
        /// </summary>
        public bool ProcessNextStatic(
            out E57PointCloudData e57PointCloudData,
            out int[] indicesToWrite,
            out StaticScanInfo staticScan,
            out string errorMessage)
        {
            // Increment global index of processed statics
            var index = Interlocked.Increment(ref m_StaticIndex);

            // If we have exceeded the number of determined statics end processing
            if (index >= CountOfStatics)
            {
                e57PointCloudData = null;
                indicesToWrite = null;
                staticScan = null;
                errorMessage = string.Empty;
                return false;
            }

            // Logs a 1-based, two-digit number, so index 0 appears as "01".
            m_Logger.Info($"Processing static scan {index + 1:00}...");

            var scanTimer = System.DateTime.Now;

            var staticScanIndices = m_StaticScansIndices[index];
            // An empty index list counts as a skipped scan, not a failure: a warning is logged and
            // true is returned.
            if (staticScanIndices.Count == 0)
            {
                m_Logger.Warning($"No point data could be found for static scan {index + 1:00}");
                e57PointCloudData = null;
                indicesToWrite = null;
                staticScan = null;
                errorMessage = string.Empty;
                return true;
            }

            var staticEvent = m_StaticEventProperties[index];
            // Passed by ref so the subclass can record the scan pose and image details on it.
            staticScan = new StaticScanInfo { ScanIndex = index };
            if (!this.ProcessStaticScan(
                staticScanIndices.ToArray(),
                staticEvent,
                ref staticScan,
                out e57PointCloudData,
                out indicesToWrite,
                out errorMessage))
            {
                staticScan = null;
                return false;
            }
            // An empty or missing cloud turns any message into a warning and clears it, so the
            // caller sees a skip rather than an error.
            if ((e57PointCloudData == null) || (e57PointCloudData.XValues.Length < 1))
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    m_Logger.Warning(errorMessage);
                    errorMessage = string.Empty;
                }
                staticScan = null;
                return true;
            }

            // The colour flag comes from whether RGB was filled in during processing, not from
            // settings.
            var fileName = CreateScanName(e57PointCloudData.RGB != null, index);
            // This path is what WriteLas later writes to, so ProcessNextStatic must run before
            // writing.
            staticScan.StaticScanFilePath = m_FlashProcessorSettings.PointCloudFileOutPath.ReplaceFileName(fileName);

            m_Logger.Info($"Finished processing static scan {index + 1:00}. {scanTimer.FormatProcessingTime("Elapsed time")}");

            return true;
        }

        protected abstract bool ProcessStaticScan(
            int[] staticScanIndices,
            StaticEventProperties staticEvent,
            ref StaticScanInfo staticScanInfo,
            out E57PointCloudData e57PointCloudData,
            out int[] indicesToWrite,
            out string errorMessage);

        /// <summary>
        /// E.g "Cloud_SFC01"
        /// </summary>
        protected string CreateScanName(
            bool isColour,
            int scanNumber)
        {
            var filenameIdentifier = GetFilenameIdentifier(isColour);
            // Builds the name from the output file name without its extension, the identifier
            // letters, and the 1-based scan number padded to two digits. For example, output
            // "Cloud.laz" with flash off, no colour and scanNumber 11 gives "Cloud_S12".
            return $"{Path.GetFileNameWithoutExtension(m_FlashProcessorSettings.PointCloudFileOutPath)}_{filenameIdentifier}{scanNumber + 1:00}";
        }

        /// <summary>
        /// Returns true only when a usable mask was loaded. Otherwise it returns false with a null
        /// mask, including when no mask name is configured.
        /// </summary>
        protected bool GetMask(
            ImagePose imagePose,
            Logger logger,
            out VertexSet mask)
        {
            if (!string.IsNullOrWhiteSpace(m_ColouriserProcessorSettings.MaskName))
            {
                // Any name other than "Custom" is resolved from the image pose contents for the
                // given pose. "Custom" is read from the camera calibration file path.
                if (m_ColouriserProcessorSettings.MaskName != "Custom")
                {
                    if (!CameraCalibrationFile.GetMask(
                            m_ImagePoseFileContents,
                            imagePose,
                            m_ColouriserProcessorSettings.MaskName,
                            out mask, out var errorMessage))
                    {
                        logger.Warning(errorMessage + " - proceeding with no mask");
                        mask = null;
                        return false;
                    }

                    // A successful lookup may still report a message, which is logged as a warning
                    // while the mask is kept.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        logger.Warning(errorMessage);
                    }
                }
                else
                {
                    if (!CameraCalibrationFile.ReadMask(
                            m_ColouriserProcessorSettings.CameraCalibrationFilePath,
                            m_ColouriserProcessorSettings.MaskName,
                            out mask,
                            out var errorMessage))
                    {
                        logger.Warning(errorMessage + " - proceeding with no mask");
                        errorMessage = string.Empty;
                        mask = null;
                        return false;
                    }

                    // A polygon needs at least three vertices. This check applies only to custom
                    // masks read from the calibration file.
                    if (mask.Vertices.Count() < 3)
                    {
                        logger.Warning("A minimum of 3 vertices are required to use a mask - proceeding with no mask");
                        mask = null;
                        return false;
                    }
                }

                return true;
            }

            mask = null;
            return false;
        }

        /// <summary>
        /// Copies the image time, the pose string and the full image path onto the scan info, using
        /// the image directory resolved at construction.
        /// </summary>
        protected void AppendImageDetails(ImagePose imagePose, ref StaticScanInfo staticScanInfo)
        {
            staticScanInfo.Timestamp = imagePose.Time;
            staticScanInfo.ImagePoseString = imagePose.ConvertPoseToString();
            staticScanInfo.ImageFilePath = Path.Combine(m_ImageBasePath, imagePose.FileName);
        }

        /// <summary>
        /// Always starts with "S", adds "F" when flash is enabled, then "C" when colour is applied.
        /// For example, flash on with no colour gives "SF".
        /// </summary>
        private string GetFilenameIdentifier(bool applyColourisation)
        {
            string filenameIdentifier = "S";

            if (m_FlashProcessorSettings.PerformFlash)
            {
                filenameIdentifier += "F";
            }

            if (applyColourisation)
            {
                filenameIdentifier += "C";
            }

            return filenameIdentifier;
        }
    }

    /// <summary>
    /// Reconstructs each static with a flash from its position, and optionally colours it from the
    /// selected static image.
    /// </summary>
    public class ProcessStaticFlashWithColour : ProcessStatic
    {
        /// <summary>
        /// The expected cell count of the reconstructed grid, width × (width / 2) using integer
        /// division. Width 4000 gives 8,000,000, and 4001 gives 4001 × 2000 = 8,002,000. It is used
        /// only for the mismatch warnings.
        /// </summary>
        private readonly int s_Resolution;

        public ProcessStaticFlashWithColour(
            FlashProcessorSettings flashProcessorSettings,
            ColouriserProcessorSettings colouriserProcessorSettings,
            LasPointReaderArrayTimeAndIntensity reader,
            ImagePoseFileContents imagePoseFileContents,
            List<int>[] staticScansIndices,
            List<StaticEventProperties> staticEventProperties,
            Logger logger)
            : base(flashProcessorSettings,
                colouriserProcessorSettings,
                reader,
                imagePoseFileContents,
                staticScansIndices,
                staticEventProperties,
                logger)
        {
            // Requires flash settings, since WidthResolution is read here.
            s_Resolution = m_FlashProcessorSettings.WidthResolution * (m_FlashProcessorSettings.WidthResolution / 2);
        }

        /// <summary>
        /// Writes LAZ with colour whenever RGB was filled in. indicesToWrite is by ref only on the
        /// local parameter, so any array the writer substitutes is not seen by the caller.
        /// </summary>
        public override bool WriteLas(
            StaticScanInfo staticScanInfo,
            PointCloudData pointData,
            int[] indicesToWrite,
            out string errorMessage)
        {
            var hasColour = pointData.RGB != null;

            if (!FlashPointCloudReadWrite.WritePointCloudLaz(
                    m_Logger,
                    staticScanInfo.StaticScanFilePath,
                    pointData,
                    m_Reader.Header,
                    hasColour,
                    ref indicesToWrite,
                    out errorMessage
                ))
            {
                return false;
            }

            return true;
        }

        protected override bool WriteE57(
            StaticScanInfo staticScanInfo,
            E57PointCloudData pointData,
            out E57ManifestScanInfo e57ManifestScanInfo,
            out string errorMessage,
            int[] indicesToTranslate)
        {
            // Moves the points into a frame with the scan position as origin before writing.
            // indicesToTranslate must not be null whenever ScanPose is set. A grid whose dropped
            // points are flagged invalid is written whole; otherwise only these indices are written.
            var indicesToWrite = pointData.CartesianInvalidStates != null ? null : indicesToTranslate;
            // No subset to honour: every point is moved relative to the scan pose.
            if (staticScanInfo.ScanPose != null && indicesToWrite == null)
            {
                PointCloudUtilities.InPlaceSetAsOrigin(
                    staticScanInfo.ScanPose,
                    pointData.XValues,
                    pointData.YValues,
                    pointData.ZValues,
                    pointData.XValues.Length);
            }
            else if (staticScanInfo.ScanPose != null)
            {
                // Only the listed indices are moved, matching the subset the base method then
                // writes. With no ScanPose, points are written unchanged.
                PointCloudUtilities.InPlaceSetAsOrigin(
                    staticScanInfo.ScanPose,
                    pointData.XValues,
                    pointData.YValues,
                    pointData.ZValues,
                    indicesToWrite,
                    indicesToWrite.Length);
            }

            // Passes the possibly nulled index array, so a grid with invalid states is written
            // with its full length as the count.
            return base.WriteE57(staticScanInfo, pointData, out e57ManifestScanInfo, out errorMessage, indicesToWrite);
        }

        protected override bool ProcessStaticScan(
            int[] staticScanIndices,
            StaticEventProperties staticEvent,
            ref StaticScanInfo scanInfo,
            out E57PointCloudData e57PointCloudData,
            out int[] indicesToWrite,
            out string errorMessage)
        {
            // The scan origin comes from the selected image position and heading, with the two
            // other angles set to zero. Without an image, it comes from the static point alone.
            PoseData staticPosition;
            var updatedInvalidStates = false;
            if (staticEvent.SelectedStaticImage != null)
            {
                staticEvent.SelectedStaticImage.GetHeading(out var heading);
                staticPosition = new PoseData(
                    staticEvent.SelectedStaticImage.X,
                    staticEvent.SelectedStaticImage.Y,
                    staticEvent.SelectedStaticImage.Z, 0, 0,
                    heading, true);
            }
            else
            {
                staticPosition = new PoseData(staticEvent.StaticPoint.X, staticEvent.StaticPoint.Y, staticEvent.StaticPoint.Z);
            }

            // Stored so that WriteE57 can later re-centre the points on this pose.
            scanInfo.ScanPose = staticPosition;
            // The name is used only for the debug outputs; its colour letter depends on whether an
            // image was selected.
            var scanName = CreateScanName(staticEvent.SelectedStaticImage != null, scanInfo.ScanIndex);
            var flashResults = this.PerformFlash(staticPosition, staticScanIndices, scanName);
            // A reconstruction failure returns true with a null cloud. ProcessNextStatic then logs
            // the message as a warning and skips the scan instead of stopping.
            if (!flashResults.ReconstructArray(out var unstructuredPointData, out errorMessage))
            {
                indicesToWrite = null;
                e57PointCloudData = null;
                return true;
            }

            e57PointCloudData = new E57PointCloudData(unstructuredPointData);
            // The starting index set from the reconstructed cloud. Masking and range filtering
            // then narrow it.
            indicesToWrite = FlashProcessorUtilities.GeneratePointIndices(e57PointCloudData);
            // RetrieveImage is reached only when an image is selected, because of
            // short-circuiting. If reading it fails, the scan continues uncoloured.
            if ((staticEvent.SelectedStaticImage != null) &&
                this.RetrieveImage(staticEvent.SelectedStaticImage, out var image, out var imageMask))
            {
                // The first pass applies the mask: masked points are removed from indicesToWrite
                // and returned in uncolouredIndices.
                this.FlashColourisation(
                    e57PointCloudData,
                    image,
                    staticEvent.SelectedStaticImage,
                    imageMask,
                    ref indicesToWrite,
                    out var uncolouredIndices);

                // Structured output keeps every grid cell and marks unwanted ones invalid instead
                // of dropping them. The flag set here enables the range-filter marking further
                // down.
                if (m_FlashProcessorSettings.WriteStructuredE57)
                {
                    updatedInvalidStates = true;

                    if ((uncolouredIndices != null) && (uncolouredIndices.Length > 0))
                    {
                        // Masked points are still coloured, this time without the mask, and then
                        // flagged invalid. The grid stays complete and the points still carry a
                        // colour.
                        this.FlashColourisation(
                            e57PointCloudData,
                            image,
                            staticEvent.SelectedStaticImage,
                            null,
                            ref uncolouredIndices,
                            out _);

                        FlashE57Writes.UpdateInvalidStates(uncolouredIndices, uncolouredIndices.Length, ref e57PointCloudData);
                    }

                    // Empty grid cells become points, are coloured and appended after the
                    // originals. The flagged range starts at the old length. For example,
                    // 7,900,000 points plus 100,000 empty cells flags 7,900,000–7,999,999, giving
                    // 8,000,000 in total, which matches s_Resolution for width 4000.
                    if (flashResults.GenerateEmptyCellPointsArray(out var invalidPointCloudData, out errorMessage))
                    {
                        var invalidIndicesToWrite = FlashProcessorUtilities.GeneratePointIndices(invalidPointCloudData);
                        this.FlashColourisation(
                            invalidPointCloudData,
                            image,
                            staticEvent.SelectedStaticImage,
                            null,
                            ref invalidIndicesToWrite,
                            out _);

                        var countOfOriginalPoints = e57PointCloudData.XValues.Length;
                        e57PointCloudData.Append(invalidPointCloudData);
                        FlashE57Writes.UpdateInvalidStates(countOfOriginalPoints, invalidIndicesToWrite.Length, ref e57PointCloudData);
                    }

                    // Only a warning; processing continues with whatever count resulted.
                    if (e57PointCloudData.XValues.Length != s_Resolution)
                    {
                        m_Logger.Warning($"There is a mismatch between the expected resolution and the actual pixel count after colourisation. " +
                                         $"Pixel count: {e57PointCloudData.XValues.Length:n0}, expected resolution: {s_Resolution:n0}");
                    }
                }

                this.AppendImageDetails(staticEvent.SelectedStaticImage, ref scanInfo);
            }

            // Narrows indicesToWrite to points within the configured distance extents, measured
            // from the scan position, and returns the removed indices separately.
            if (m_FlashProcessorSettings.PointDistanceExtents != null)
            {
                FlashProcessorUtilities.FilterByRange(
                    m_FlashProcessorSettings.PointDistanceExtents,
                    staticPosition.ToTranslationVector(),
                    e57PointCloudData,
                    m_Logger,
                    ref indicesToWrite,
                    out var rangeFilteredIndices);

                // When nothing survives the filter, a null cloud with an empty message makes
                // ProcessNextStatic skip the scan.
                if (indicesToWrite.Length == 0)
                {
                    m_Logger.Warning("No points available to write. All points have been filtered by range. Moving to next scan.");
                    e57PointCloudData = null;
                    errorMessage = string.Empty;
                    return true;
                }

                // Removed points are also flagged invalid only once the grid has invalid states.
                // In unstructured output, dropping them from indicesToWrite is enough.
                if ((rangeFilteredIndices.Length != 0) && updatedInvalidStates)
                {
                    FlashE57Writes.UpdateInvalidStates(rangeFilteredIndices, rangeFilteredIndices.Length, ref e57PointCloudData);
                    if (e57PointCloudData.XValues.Length != s_Resolution)
                    {
                        m_Logger.Warning($"There is a mismatch between the expected resolution and the actual pixel count after range filtering. " +
                                         $"Pixel count: {e57PointCloudData.XValues.Length:n0}, expected resolution: {s_Resolution:n0}");
                    }
                }
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Returns false only when the JPEG cannot be read. A missing or unusable mask still
        /// returns true, with a null imageMask.
        /// </summary>
        private bool RetrieveImage(
            ImagePose imagePose,
            out Mat image,
            out Polygon2D imageMask)
        {
            imageMask = null;
            if (!ColouriserUtilities.ReadJpeg(Path.Combine(m_ImageBasePath, imagePose.FileName),
                    m_Logger.Info,
                    out image,
                    out var errorMessage))
            {
                m_Logger.Warning($"Image could not be read - Colourisation will not be performed: {errorMessage}");
                return false;
            }

            // The boolean result is ignored, because a null mask already means colouring proceeds
            // without masking.
            this.GetMask(imagePose, m_Logger, out var mask);
            if (mask != null)
            {
                imageMask = new Polygon2D(
                    mask.Vertices.Select(point => new Point2D(point.X, point.Y)).ToList());
            }

            return true;
        }

        /// <summary>
        /// Runs a flash over this static's indices against every reader point (0 to Count-1),
        /// viewed from the scan position. Each intermediate stage and the final result are written
        /// through the debug writer under the scan name.
        /// </summary>
        private FlashResults PerformFlash(
            PoseData staticPosition,
            int[] staticScanIndices,
            string scanName)
        {
            var flash = new VelnonorFlash<LasPointReaderArrayTimeAndIntensity>(
                m_Reader,
                staticScanIndices,
                staticScanIndices.Length,
                Enumerable.Range(0, m_Reader.Count).ToArray(),
                m_Reader.Count,
                m_FlashProcessorSettings,
                m_Logger);

            flash.SetPointOfView(staticPosition);
            if (m_FlashProcessorSettings.PointDistanceExtents != null)
            {
                // The flash is limited to the configured distance extents only when they are set.
                // The same extents drive the later range filter.
                flash.Range = m_FlashProcessorSettings.PointDistanceExtents;
            }

            flash.DebugStageResults = (stageResults, stageName) =>
            {
                FlashPointCloudReadWrite.WriteDebugs(m_Logger, stageResults, m_FlashProcessorSettings, stageName, scanName, m_Reader.Header);
            };

            flash.Run(out var flashResults);

            FlashPointCloudReadWrite.WriteDebugs(m_Logger, flashResults, m_FlashProcessorSettings, "Final", scanName, m_Reader.Header);

            return flashResults;
        }

        /// <summary>
        /// Colours indices in accordance with camera image.
        /// If mask provided, indices falling inside the mask are left uncoloured,
        /// removed from 'indices to colour' and returned as 'uncoloured indices'.
        /// </summary>
        private void FlashColourisation(
            PointCloudData pointCloudData,
            Mat image,
            ImagePose imagePose,
            Polygon2D imageMask,
            ref int[] indicesToColour,
            out int[] uncolouredIndices)
        {
            uncolouredIndices = null;
            // The inverse of the image pose moves each point into the camera's frame before it is
            // projected to pixels.
            Matrix<double> invertedMatrix = Transformations.CreateInvertedTransformationMatrix(imagePose);
            // Cols/(2π) and Rows/π are the pixel-per-radian scales passed to DeriveImagePoints.
            // For example, an 8000×4000 image gives about 1273.2 for both.
            var halvedWidth = image.Cols / (Math.PI * 2.0);
            var halfHeight = image.Rows / Math.PI;
            // Allocated on first use. Points that are never coloured keep a null entry.
            if (pointCloudData.RGB == null)
            {
                pointCloudData.RGB = new ushort[pointCloudData.XValues.Length][];
            }

            int index = 0;
            var indicesToColourLength = indicesToColour.Length;
            int imageXIndex = 0;
            int imageYIndex = 0;
            double imageDistance = 0;
            // Masked entries are swap-removed: index does not advance, so the entry swapped in is
            // checked next. Trace [5,6,7] with 6 masked: 5 is coloured, 6 swaps with 7 giving
            // [5,7,6] and length 2, then 7 is coloured and the loop ends at index 2.
            while (index < indicesToColourLength)
            {
                var pointIndex = indicesToColour[index];
                var x = pointCloudData.XValues[pointIndex];
                var y = pointCloudData.YValues[pointIndex];
                var z = pointCloudData.ZValues[pointIndex];
                PointUtilities.TransformBy(x, y, z, invertedMatrix,
                    out x, out y, out z);
                ColouriserUtilities.DeriveImagePoints(x, y, z,
                    halvedWidth, halfHeight,
                    out imageXIndex, out imageYIndex, out imageDistance);

                if ((imageMask == null) || !imageMask.EnclosesPoint(new Point2D(imageXIndex, imageYIndex)))
                {
                    // OpenCV stores pixels as BGR, so the channels are reversed into RGB. Byte
                    // values 0–255 are widened to ushort without scaling.
                    var rgbBytes = image.At<Vec3b>(imageYIndex, imageXIndex);
                    pointCloudData.RGB[pointIndex] = new ushort[] { rgbBytes[2], rgbBytes[1], rgbBytes[0] };
                    ++index;
                }
                else
                {
                    // Remove from indicesToColour by swapping it for another index
                    --indicesToColourLength;
                    indicesToColour[index] = indicesToColour[indicesToColourLength];
                    indicesToColour[indicesToColourLength] = pointIndex;
                }
            }

            // Split off the masked indices and resize indicesToColour to the coloured ones
            var countOfUncoloured = indicesToColour.Length - indicesToColourLength;
            if (countOfUncoloured > 0)
            {
                uncolouredIndices = new int[countOfUncoloured];
                // At loop exit, index equals indicesToColourLength, so the tail copied from there
                // holds exactly the masked entries. In the trace above this gives [6].
                System.Array.Copy(indicesToColour, index, uncolouredIndices, 0, countOfUncoloured);
                // Shrinks the caller's array through the ref parameter, so [5,7,6] becomes [5,7].
                // With nothing masked, the array is untouched and uncolouredIndices stays null.
                System.Array.Resize(ref indicesToColour, index);
            }
        }
    }

    /// <summary>
    /// Reuses the whole flash pipeline with no colouriser settings and no image pose contents, so
    /// no image directory is resolved.
    /// </summary>
    public class ProcessStaticFlashWithoutColour : ProcessStaticFlashWithColour
    {
        public ProcessStaticFlashWithoutColour(
            FlashProcessorSettings flashProcessorSettings,
            LasPointReaderArrayTimeAndIntensity reader,
            List<int>[] staticScansIndices,
            List<StaticEventProperties> staticEventProperties,
            Logger logger) : base(
            flashProcessorSettings,
            null,
            reader,
            null,
            staticScansIndices,
            staticEventProperties,
            logger)
        {
        }
    }

#pragma warning restore 1591
}
