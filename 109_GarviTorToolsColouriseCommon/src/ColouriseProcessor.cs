/*
 * Colours a LAS/LAZ point cloud from posed camera images listed in a JSON vision file, then writes
 * a coloured copy of the cloud. The public Colourise runs the private overload, then WritePoints.
 * The overload validates the settings, reads the vision file, resolves an optional mask, keeps the
 * RGB and BF images, builds a temporal or spatial colouriser (each reads the input cloud itself),
 * configures it and runs it. WritePoints then re-reads the input file and writes it out with
 * colours taken from the results. The settings and progress callback are fixed at construction and
 * used by every method. Failures come back as false plus a message, and ColouriserException from
 * building a colouriser is turned into the same form.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Colourisation;
using Colourisation.Colouriser;
using Colourisation.ColourAccumulators;
using Colourisation.Tools;
using GarviTor.Connect.Viewer;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.General.JsonUtilities;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using GarviTor.Utilities.FileHandling;
using GarviTor.Vision.Calibration;
using laszip.net;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Tools.Colourise.Common {
    public class ColouriseProcessor {
        /// <summary>
        /// Optional sink for progress and warning text; every call site uses ?.Invoke, so it may be
        /// null.
        /// </summary>
        private readonly System.Action<string> m_ProgressUpdate;
        private ColouriserProcessorSettings m_ColouriserSettings;

        public ColouriseProcessor(ColouriserProcessorSettings settings, System.Action<string> onProgressUpdate) {
            m_ColouriserSettings = settings;
            m_ProgressUpdate = onProgressUpdate;
        }

        /// <summary>
        /// Stops at the first failing stage and passes on its message, so nothing is written if
        /// colourisation fails.
        /// </summary>
        public bool Colourise(out string errorMessage) {
            if (!this.Colourise(out ColouriserResults colouriser, out errorMessage))
                return false;

            if (!WritePoints(colouriser, out errorMessage))
                return false;

            return true;
        }

        /// <summary>
        /// Each early exit sets results to null because out parameters must be assigned on every
        /// path.
        /// </summary>
        private bool Colourise(out ColouriserResults results, out string errorMessage) {
            if (!ValidateInputs(m_ColouriserSettings, out errorMessage)) {
                results = null;
                return false;
            }

            if (!ReadVisionFile(m_ColouriserSettings, out ImagePoseFileContents inputVisionFileContents, out errorMessage)) {
                results = null;
                return false;
            }

            VertexSet mask = null;
            if (!string.IsNullOrWhiteSpace(m_ColouriserSettings.MaskName)) {
                // The named mask is first looked up for this scanner type and RGB images; only if
                // that fails is the calibration file tried, and it must have been supplied.
                if (!CameraCalibrationFile.GetMask(m_ColouriserSettings.MaskName, inputVisionFileContents.MetaData.Source.ScannerType.Value, ImageType.RGB, out mask, out errorMessage)) {
                    if (string.IsNullOrEmpty(m_ColouriserSettings.CameraCalibrationFilePath)) {
                        errorMessage = "Non-default mask requested but no camera calibration file supplied";
                    } else {
                        CameraCalibrationFile.ReadMask(m_ColouriserSettings.CameraCalibrationFilePath, m_ColouriserSettings.MaskName, out mask, out errorMessage);
                    }

                    // A missing mask is not fatal: after a warning the run goes on unmasked, and
                    // the lookup error is cleared so it is not reported later.
                    if (mask == null) {
                        m_ProgressUpdate?.Invoke("Warning: " + errorMessage + " - proceeding with no mask");
                        mask = null;
                        errorMessage = string.Empty;
                    
                    }
                }
            }

            // ImageBasePath is relative to the vision file's folder, e.g. a vision file in
            // scan/poses.json with ImageBasePath "images" gives scan/images; ReadVisionFile has
            // already checked that this folder exists.
            string inputImagePath = Path.Combine(Path.GetDirectoryName(m_ColouriserSettings.VisionFileInPath), inputVisionFileContents.MetaData.FileInfo.ImageBasePath);

            // Poses of any other image type are dropped here and never reach the colouriser.
            List<ImagePose> standardImages = inputVisionFileContents.ImagePoseData.Where(x => (x.ImageType == ImageType.RGB || x.ImageType == ImageType.BF)).ToList();

            if (standardImages.Count == 0) {
                errorMessage = "No standard type images could be found for colourisation";
                results = null;
                return false;
            }

            Matrix<double> cameraCalibration;
            if (!inputVisionFileContents.MetaData.GetCameraCalibrationMatrix(out cameraCalibration, out errorMessage)) {
                results = null;
                return false;
            }

            m_ProgressUpdate?.Invoke(string.Format("Using a max range of {0}m", m_ColouriserSettings.MaxRange));

            // Temporal mode needs per-point GPS times, while spatial mode uses positions only; the
            // input cloud is read inside whichever creator runs, so it is loaded only after the
            // vision file and mask have succeeded.
            ColouriserBase colouriserAlgo;
            if (m_ColouriserSettings.TemporalFiltering) {
                if (!CreateTemporalColouriser(inputImagePath, standardImages, out colouriserAlgo, out errorMessage)) {
                    results = null;
                    return false;
                }
            }
            else {
                if (!CreateSpatialColouriser(inputImagePath, standardImages, out colouriserAlgo, out errorMessage)) {
                    results = null;
                    return false;
                }
            }

            // Verbosity, mask, calibration and range are set after construction and must be in
            // place before Colourise is called below.
            colouriserAlgo.Verbose = m_ColouriserSettings.Verbosity;

            if (mask != null && mask.Vertices != null) {
                // Mask vertices are handed over as plain (X, Y) tuples.
                colouriserAlgo.SetMask(mask.Vertices.Select(x => (x.X, x.Y)));
            }

            colouriserAlgo.SetCameraCalibrationMatrix(cameraCalibration);
            colouriserAlgo.SetMaxRange(m_ColouriserSettings.MaxRange);

            if (m_ColouriserSettings.DebugMode) {
                // Debug clouds use the output file's name inside a DebugClouds folder next to it,
                // joined with a literal backslash.
                colouriserAlgo.DebugOutputFilePath = Path.GetDirectoryName(m_ColouriserSettings.PointcloudFileOutPath) + "\\DebugClouds\\" + Path.GetFileName(m_ColouriserSettings.PointcloudFileOutPath);
            }

            // The output folder is created before the colouriser runs, so that step fails early
            // rather than after a long colourisation.
            if (!FolderUtilities.CreateFolderForFile(m_ColouriserSettings.PointcloudFileOutPath, "colourised point cloud", out errorMessage)) {
                results = null;
                return false;
            }

            if (!colouriserAlgo.Colourise(out results, out errorMessage))
                return false;

            return true;
        }

        /// <summary>
        /// Returns on the first failed check; the threshold is checked only when set and the
        /// calibration file only when a path is given, while both input files must be readable; the
        /// output path is not checked here.
        /// </summary>
        public bool ValidateInputs(ColouriserProcessorSettings settings, out string errorMessage) {
            if (settings.ColourWeightingThreshold.HasValue) {
                if (settings.ColourWeightingThreshold.Value <= 0) {
                    errorMessage = "The colour weighting threshold must be above 0";
                    return false;
                }
            }

            if (!string.IsNullOrWhiteSpace(settings.CameraCalibrationFilePath)) {
                if (!FileUtilities.ValidateFileForReading(settings.CameraCalibrationFilePath, "camera calibration", out errorMessage)) {
                    return false;
                }
            }

            if (!FileUtilities.ValidateFileForReading(settings.PointcloudFileInPath, "input point cloud", out errorMessage)) {
                return false;
            }

            if (!FileUtilities.ValidateFileForReading(settings.VisionFileInPath, "connect input file", out errorMessage)) {
                return false;
            }

            errorMessage = string.Empty;

            return true;
        }

        /// <summary>
        /// Fills the caller's reader from the input cloud and discards the header; a file with no
        /// points counts as a failure even if it read without error.
        /// </summary>
        public bool ReadPointCloud<T>(ColouriserProcessorSettings settings, ref T reader, out string errorMessage) where T : ILasPointReader {
            if (!LASZFileReadWrite.ReadLASZFile(settings.PointcloudFileInPath, reader, out laszip_header inputHeader, out errorMessage, m_ProgressUpdate, "input"))
                return false;

            if (reader.Count < 1) {
                errorMessage = "No points found in input file: " + settings.PointcloudFileInPath;
                return false;
            }

            return true;
        }

        public bool ReadVisionFile(ColouriserProcessorSettings settings, out ImagePoseFileContents imagePoseFileContents, out string errorMessage) {
            // Failure is detected through a non-empty errorMessage rather than a return value.
            imagePoseFileContents = JsonFileIO<ImagePoseFileContents>.ReadFromFile(settings.VisionFileInPath, "Vision File", out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage)) {
                return false;
            }

            // Same folder that Colourise later uses as the image root.
            string imageBasePath = Path.Combine(Path.GetDirectoryName(settings.VisionFileInPath), imagePoseFileContents.MetaData.FileInfo.ImageBasePath);

            if (!Directory.Exists(imageBasePath)) {
                errorMessage = "Image file directory could not be found: " + imageBasePath;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the cloud with GPS times and builds a TemporalColouriser; ParallelProcessing and
        /// the spatial tuning values are not passed to it.
        /// </summary>
        public bool CreateTemporalColouriser(string baseImagePath, List<ImagePose> imagePoses, out ColouriserBase colouriser, out string errorMessage) {
            var pointCloudReader = new LasPointReaderArrayAndTime();
            if (!ReadPointCloud(m_ColouriserSettings, ref pointCloudReader, out errorMessage)) {
                colouriser = null;
                return false;
            }

            // True only when every point's time is zero, meaning the file carries no usable
            // timing.
            if (!pointCloudReader.GpsTime.Any(x => x != 0)) {
                colouriser = null;
                errorMessage = "Cannot perform temporal filtering as no times were found associated to any points";
                return false;
            }

            try {
                colouriser = new TemporalColouriser(baseImagePath, imagePoses, pointCloudReader.XValues, pointCloudReader.YValues, pointCloudReader.ZValues, pointCloudReader.GpsTime, m_ProgressUpdate);
            } catch (ColouriserException ex) {
                errorMessage = ex.Message;
                colouriser = null;
                return false;
            }

            return true;
        }

        public bool CreateSpatialColouriser(string baseImagePath, List<ImagePose> imagePoses, out ColouriserBase colouriser, out string errorMessage) {
            var pointCloudReader = new LasPointReaderArray();

            if (!ReadPointCloud(m_ColouriserSettings, ref pointCloudReader, out errorMessage)) {
                colouriser = null;
                return false;
            }

            // The value is passed straight through as the number of frames run in parallel; 1 only
            // changes the message to say images are processed in sequence.
            int parallelProcessing = m_ColouriserSettings.ParallelProcessing;

            if (parallelProcessing == 1)
                m_ProgressUpdate?.Invoke("Processing each image in sequence.");
            else
                m_ProgressUpdate?.Invoke(string.Format("Processing {0} images in parallel.", parallelProcessing));
            
            try {
                // Tuning values are applied through the object initializer, after the constructor
                // has taken the images and point coordinates.
                colouriser = new SpatialColouriser(baseImagePath, imagePoses, pointCloudReader.XValues, pointCloudReader.YValues, pointCloudReader.ZValues, m_ProgressUpdate) {
                    ColourWeightingThreshold = m_ColouriserSettings.ColourWeightingThreshold,
                    NumberOfFramesToProcessInParallel = parallelProcessing,
                    AveragingMethod = m_ColouriserSettings.AveragingMethod,
                    WidthResolution = m_ColouriserSettings.WidthResolution,
                    MaxDepth = m_ColouriserSettings.MaxDepth,
                    Depth = m_ColouriserSettings.Depth,
                    ClusterRadius = m_ColouriserSettings.ClusterRadius
                };
            } catch (ColouriserException ex) {            
                errorMessage = ex.Message;
                colouriser = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Streams the input file to the output, recolouring each point by its index; when
        /// uncoloured points are removed, only the indices of coloured points are given to the
        /// writer.
        /// </summary>
        public bool WritePoints(ColouriserResults colouriser, out string errorMessage) {
            m_ProgressUpdate?.Invoke("Starting coloured point cloud writes...");

            // i is the point's index into the results; only the three rgb channels are overwritten
            // and the same point is returned.
            System.Func<int, laszip_point, laszip_point> colourPoint = (i, x) => {
                var rgb = colouriser.RetrieveRGB(i);
                x.rgb[0] = rgb[0];
                x.rgb[1] = rgb[1];
                x.rgb[2] = rgb[2];
                return x;
            };            

            int numberOfColouredPoints;
            List<int> pointIndicesToWrite = null;
            // With removal on, the count is the length of the index list; otherwise the list stays
            // null and the count comes from the results.
            if (m_ColouriserSettings.RemoveUncolouredPoints) {
                pointIndicesToWrite = colouriser.RetrieveIndicesOfColouredPoints().ToList();
                numberOfColouredPoints = pointIndicesToWrite.Count;
            } else {
                numberOfColouredPoints = colouriser.CountOfColouredPoints();
            }

            // Write the file
            if (!LASZFileReadWrite.ReadAndWriteSortedPointsToLASZFile(m_ColouriserSettings.PointcloudFileInPath, m_ColouriserSettings.PointcloudFileOutPath, pointIndicesToWrite, colourPoint, true, out errorMessage, m_ProgressUpdate)) {
                return false;
            }

            // The n0 format adds group separators, e.g. "1,234 out of 5,000 points have been
            // coloured."
            m_ProgressUpdate?.Invoke(string.Format("{0:n0} out of {1:n0} points have been coloured.", numberOfColouredPoints, colouriser.PointCount));

            if (m_ColouriserSettings.RemoveUncolouredPoints) {
                m_ProgressUpdate?.Invoke("Uncoloured points have been removed.");
            } else {
                m_ProgressUpdate?.Invoke("Uncoloured points have been kept.");
            }

            return true;
        }
    }
}
