/*
 * Colours a point cloud, held as parallel X/Y/Z arrays, from a list of posed panoramic images.
 * Colourise calls ProcessFrames, which for each pose reads the image, inverts pose × calibration
 * into a world-to-camera matrix, and asks the subclass's FilterPoints which point indices to try.
 * ProjectColour then maps those points to pixel columns by azimuth and rows by polar angle. It
 * feeds each non-black, unmasked pixel, weighted by distance, into one ColourAccumulator shared by
 * all frames. Frames run in parallel unless the subclass or the accumulator forbids it, so the
 * accumulator, progress callback and debug writer are reached from several threads. Calibration,
 * range and mask setters take effect for frames processed after they are called.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Colourisation.ColourAccumulators;
using Colourisation.Tools;
using static Colourisation.Tools.ColouriserUtilities;
using GarviTor.Connect.Viewer;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.General.Extensions;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PointClouds;
using GarviTor.Spatial.Transformations;
using laszip.net;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Euclidean;
using OpenCvSharp;
using Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;

namespace Colourisation.Colouriser
{
    public abstract class ColouriserBase
    {
        /// <summary>
        /// May be null; every use goes through ?.Invoke or is passed on to code that does.
        /// </summary>
        protected readonly Action<string> s_ProgressUpdate;

        /// <summary>
        /// Serialises debug LAS writes, because ProjectColour can be running for several frames at
        /// once.
        /// </summary>
        private readonly object s_DebugWritesLock = new object();
        
        private string m_ImageBasePath;
        /// <summary>
        /// Identity by default, so frames use the pose alone until SetCameraCalibrationMatrix
        /// succeeds.
        /// </summary>
        private Matrix m_CameraCalibrationMatrix = Matrix.Build.DenseIdentity(4);
        /// <summary>
        /// Null means no mask; otherwise any projected pixel (column, row) inside this polygon is
        /// skipped.
        /// </summary>
        private Polygon2D m_Mask;
        /// <summary>
        /// Equals 255 / MaxRange, so the weighting maps the clamped range onto 0..255; SetMaxRange
        /// keeps it in step.
        /// </summary>
        private double m_WeightingCalculationConstant;

        /// <summary>
        /// Set by subclasses; false forces frames to be processed one at a time.
        /// </summary>
        protected bool m_ColouriserIsMultithreadable;

        /// <summary>
        /// Indexed by point; the accumulator is sized from XValues.Length, so Y and Z must be at
        /// least that long.
        /// </summary>
        protected double[] XValues { get; private set; }
        protected double[] YValues { get; private set; }
        protected double[] ZValues { get; private set; }

        protected List<ConnectImagePoseFile.ImagePose> ImagePoses { get; private set; }

        protected ColourAveragingMethod AveragingMethod { get; set; }
        /// <summary>
        /// Passed to the accumulator; points whose weight threshold is reached are skipped by later
        /// frames.
        /// </summary>
        protected double? ColourWeightingThreshold { get; set; }
        /// <summary>
        /// Leaves one core free but never drops below one, e.g. 8 cores gives 7 and 1 core gives 1.
        /// </summary>
        protected int NumberOfFramesToProcessInParallel { get; set; } = Math.Max(Environment.ProcessorCount - 1, 1);
        protected double MaxRange { get; private set; } = 30.0;
        /// <summary>
        /// MaxRange × MaxRange, kept in step by SetMaxRange for subclasses.
        /// </summary>
        protected double MaxRangeSquared { get; private set; }

        public string DebugOutputFilePath { get; set; }
        public bool Verbose { get; set; }

        public ColouriserBase(string imageBasePath, List<ConnectImagePoseFile.ImagePose> imagePoses, double[] xValues, double[] yValues, double[] zValues, Action<string> progressUpdate)
        {
            XValues = xValues;
            YValues = yValues;
            ZValues = zValues;
            
            // Runs the setter on the default 30 so MaxRangeSquared becomes 900 and the weighting
            // constant 8.5; without it both would stay zero.
            SetMaxRange(MaxRange);

            ImagePoses = imagePoses;

            s_ProgressUpdate = progressUpdate;

            m_ImageBasePath = imageBasePath;
        }

        /// <summary>
        /// Only a 4×4 matrix is accepted; null or any other size returns false and keeps the
        /// current matrix.
        /// </summary>
        public bool SetCameraCalibrationMatrix(Matrix cameraCalibrationMatrix)
        {
            if (cameraCalibrationMatrix == null)
            {
                return false;
            }
            
            if (cameraCalibrationMatrix.RowCount != 4 ||
                cameraCalibrationMatrix.ColumnCount != 4)
            {
                return false;
            }

            m_CameraCalibrationMatrix = cameraCalibrationMatrix;

            return true;
        }

        /// <summary>
        /// Updates the range and both values derived from it together; the value itself is not
        /// checked.
        /// </summary>
        public void SetMaxRange(double maxRange)
        {
            MaxRange = maxRange;
            MaxRangeSquared = maxRange * maxRange;
            m_WeightingCalculationConstant = 255.0 / MaxRange;
        }

        /// <summary>
        /// Needs at least three vertices; otherwise returns false and keeps any previous mask. The
        /// sequence is enumerated twice, by Count and by Select.
        /// </summary>
        public bool SetMask(IEnumerable<(double X, double Y)> mask)
        {
            if (mask == null ||
                mask.Count() < 3)
            {
                return false;
            }
            
            m_Mask = new Polygon2D(mask.Select(point => new Point2D(point.X, point.Y)).ToList());
            
            return true;
        }

        /// <summary>
        /// On failure results is null, even though ProcessFrames may have returned a partly filled
        /// accumulator.
        /// </summary>
        public bool Colourise(out ColouriserResults results, out string errorMessage)
        {
            if (!ProcessFrames(out ColourAccumulator colourisedPointContainer, out errorMessage))
            {
                results = null;
                return false;
            }
            
            results = new ColouriserResults(colourisedPointContainer);
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Subclass contract: fill retainedIndices with candidate point indices for this frame.
        /// Only the first countOfRetainedIndices entries are used, and returning false stops
        /// processing with errorMessage.
        /// </summary>
        protected abstract bool FilterPoints(FrameProperties frameProperties, out int[] retainedIndices,
            out int countOfRetainedIndices, out string errorMessage);

        private bool ProcessFrames(out ColourAccumulator results, out string errorMessage)
        {
            // One accumulator for all points, shared by every frame.
            var accumulator = ColourAccumulator.Create(AveragingMethod, XValues.Length, ColourWeightingThreshold);
            int processedFrameCount = 0;
            string loopErrorMessage = string.Empty;
            
            // Per-frame detail messages go out only when Verbose; otherwise the null delegate
            // makes each ?.Invoke a no-op.
            Action<string> verboseUpdate = null;
            if (Verbose)
            {
                verboseUpdate = s_ProgressUpdate;
            }

            DateTime startTime = DateTime.Now;

            var maxDegreeOfParallelism = NumberOfFramesToProcessInParallel;
            // Either the subclass or the accumulator can veto parallel frames.
            if (!m_ColouriserIsMultithreadable ||
                !accumulator.IsThisMultiThreadable)
            {
                maxDegreeOfParallelism = 1;

                s_ProgressUpdate?.Invoke(
                    $"The selected colourising settings do not permit multi-threading. Therefore, each frame will be processed sequentially");
            }

            s_ProgressUpdate?.Invoke($"--------------------------------");

            // Pairs each pose with its list position so the frame index survives out-of-order
            // parallel execution.
            var imagePoses = ImagePoses
                .Select((x, i) => (x, i))
                .ToList();
            int totalNumberOfImages = imagePoses.Count;
            
            try
            {
                Parallel.ForEach(imagePoses, new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism},
                    (x, loopState) =>
                    {
                        var frameStart = DateTime.Now;

                        // A failed read records its message and calls Break, which stops new
                        // iterations but lets running ones finish; if several fail, the last write
                        // to loopErrorMessage wins.
                        if (!ColouriserUtilities.ReadJpeg(Path.Combine(m_ImageBasePath, x.x.FileName), verboseUpdate,
                            out var image, out var readErrorMessage))
                        {
                            loopErrorMessage = readErrorMessage;
                            loopState.Break();
                            return;
                        }
                        
                        // Inverting (pose × calibration) gives the matrix that takes world points
                        // into camera coordinates; with the identity calibration it is just the
                        // inverted pose.
                        var cameraTransformationInverted =
                            x.x.CreateTransformationMatrix()
                                .Multiply(m_CameraCalibrationMatrix)
                                .Inverse();

                        var frameProperties = new FrameProperties()
                        {
                            FrameIndex = x.i,
                            CameraTransformationInverted = cameraTransformationInverted,
                            CameraTranslationX = x.x.X,
                            CameraTranslationY = x.x.Y,
                            CameraTranslationZ = x.x.Z,
                        };

                        // The image is disposed here too, because the normal dispose below is
                        // skipped on this path.
                        if (!FilterPoints(frameProperties, out var indicesToColour, out var countOfIndicesToColour,
                            out var filterErrorMessage))
                        {
                            loopErrorMessage = filterErrorMessage;
                            image.Dispose();
                            loopState.Break();
                            return;
                        }

                        // Skips projection entirely when the filter kept nothing.
                        if (countOfIndicesToColour > 0)
                        {
                            ProjectColour(indicesToColour, countOfIndicesToColour, image, frameProperties,
                                accumulator, verboseUpdate);
                        }

                        image.Dispose();

                        // Interlocked.Increment keeps the finished-frame count correct while
                        // frames complete on different threads.
                        s_ProgressUpdate?.Invoke(
                            $"Completed processing frame ID {frameProperties.FrameIndex}. {frameStart.FormatProcessingTime("Elapsed time")}. {startTime.FormatProcessingTime("Total Elapsed time")}. Frames {Interlocked.Increment(ref processedFrameCount)} of {totalNumberOfImages} processed");
                        verboseUpdate?.Invoke("--------------------------------");
                    });
            }
            catch (Exception e)
            {
                errorMessage = $"Image processing failed: {e.Message}";
                results = null;
                return false;
            }

            // A recorded frame error returns the accumulator with whatever the finished frames
            // added.
            if (!string.IsNullOrWhiteSpace(loopErrorMessage))
            {
                errorMessage = loopErrorMessage;
                results = accumulator;
                return false;
            }
            
            s_ProgressUpdate?.Invoke($"--------------------------------");

            errorMessage = string.Empty;
            results = accumulator;
            return true;
        }

        /// <summary>
        /// Projects one frame's retained points into its image and adds each usable pixel colour to
        /// the accumulator. Points run through PLINQ, so SetColour is called concurrently even when
        /// frames are sequential.
        /// </summary>
        private void ProjectColour(int[] indicesToColour, int countOfIndicesToColour, Mat image,
            FrameProperties frameProperties, ColourAccumulator accumulator, Action<string> progressUpdate)
        {
            DateTime startTime = DateTime.Now;
            
            progressUpdate?.Invoke("Starting colourise");

            ConcurrentBag<PointCloudPoint> projected2DPoints = null;
            ConcurrentBag<PointCloudPoint> coloured3DPoints = null;

            bool debugOn = !string.IsNullOrEmpty(DebugOutputFilePath);
            if (debugOn)
            {
                projected2DPoints = new ConcurrentBag<PointCloudPoint>();
                coloured3DPoints = new ConcurrentBag<PointCloudPoint>();
            }

            // Pixels per radian: the full width spans 2π of azimuth and the full height π of polar
            // angle, e.g. an 8000×4000 image gives about 1273.2 in both.
            double imageWidthAngularRatio = image.Cols / s_TwoPi;
            double imageHeightAngularRatio = image.Rows / Math.PI;
            // "is null": MathNet.Spatial's Polygon2D equality operator does not compare with null.
            var noMask = m_Mask is null;
            
            // Take limits work to the retained count, since the array may be longer than the
            // filled part.
            indicesToColour
                .Take(countOfIndicesToColour)
                .AsParallel()
                .Select(index =>
                {
                    // Moves the world point into camera coordinates with this frame's inverted
                    // transformation.
                    XValues[index]
                        .TransformBy(
                            YValues[index],
                            ZValues[index],
                            frameProperties.CameraTransformationInverted,
                            out var dx,
                            out var dy,
                            out var dz);
                    
                    ColouriserUtilities.DeriveImagePoints(dx, dy, dz,
                        imageWidthAngularRatio, imageHeightAngularRatio,
                        out int columnIndex, out int rowIndex, out double distanceFromCamera);

                    return (index, columnIndex, rowIndex, distanceFromCamera);
                })
                .Where(x =>
                {
                    // Vec3b holds the BGR bytes OpenCV loads; pure black is treated as no image
                    // data.
                    Vec3b bgrPixel = image.At<Vec3b>(x.rowIndex, x.columnIndex);

                    if (bgrPixel[0] == 0 &&
                        bgrPixel[1] == 0 &&
                        bgrPixel[2] == 0)
                    {
                        // Ignore black pixels
                        return false;
                    }

                    // Also rejects points whose weight threshold is already met, and pixels inside
                    // the mask polygon, which is tested in (column, row) pixel space.
                    return !accumulator.IsWeightThresholdReachedForPoint(x.index) &&
                           (noMask || !m_Mask.EnclosesPoint(new Point2D(x.columnIndex, x.rowIndex)));
                })
                .ForAll(x =>
                {
                    double weight = InverseDistanceBasedWeighting(x.distanceFromCamera);
                    Vec3b bgrPixel = image.At<Vec3b>(x.rowIndex, x.columnIndex);
                    
                    // Each accepted pixel adds its colour with a weight that falls as distance
                    // grows.
                    accumulator.SetColour(x.index, bgrPixel, weight);

                    if (debugOn)
                    {
                        // Debug 2D points put row in X and column in Y, and reorder BGR into RGB.
                        projected2DPoints.Add(new PointCloudPoint(x.rowIndex, x.columnIndex, 0, 0, 0, 0, 0.0,
                            new ushort[] {bgrPixel[2], bgrPixel[1], bgrPixel[0]}));
                        coloured3DPoints.Add(new PointCloudPoint(XValues[x.index], YValues[x.index], ZValues[x.index], 0, 0, 0, 0.0,
                            new ushort[] {bgrPixel[2], bgrPixel[1], bgrPixel[0]}));
                    }
                });

            progressUpdate?.Invoke($"Completed colourise. {startTime.FormatProcessingTime("Elapsed time")}");

            if (debugOn)
            {
                // Writes two LAS files per frame, named by suffixing the debug path with the frame
                // index.
                WriteDebugPointCloud(projected2DPoints, $"_2D_Frame{frameProperties.FrameIndex}", s_ProgressUpdate);
                WriteDebugPointCloud(coloured3DPoints, $"_3D_Frame{frameProperties.FrameIndex}", s_ProgressUpdate);
            }
        }

        /// <summary>
        /// Writes coloured points as a LAS file next to DebugOutputFilePath with postFix appended
        /// to the name; does nothing when no debug path is set. Write failures are only reported
        /// through progressUpdate.
        /// </summary>
        protected void WriteDebugPointCloud(IEnumerable<PointCloudPoint> colouredPoints, string postFix,
            Action<string> progressUpdate)
        {
            if (string.IsNullOrEmpty(DebugOutputFilePath)) return;

            var startTime = DateTime.Now;
            progressUpdate?.Invoke("Start writing the debug point cloud...");
            
            // LAS 1.2 point format 3 carries RGB; coordinates are stored at a 0.00001 scale.
            var laszipHeader = new laszip_header
            {
                version_major = 1,
                version_minor = 2,
                point_data_format = 3,
                x_scale_factor = 0.00001,
                y_scale_factor = 0.00001,
                z_scale_factor = 0.00001,
            };

            // Only one debug file is written at a time across all frame threads.
            lock (s_DebugWritesLock)
            {
                if (!LASZFileReadWrite.WriteColouredFileForViewer(DebugOutputFilePath.AppendToFileName(postFix),
                    colouredPoints, laszipHeader, out var errorMessage))
                {
                    progressUpdate?.Invoke(
                        $"Failed writing the debug point cloud. {errorMessage}. {startTime.FormatProcessingTime("Elapsed time")}");
                    return;
                }
            }

            progressUpdate?.Invoke(
                $"Complete writing the debug point cloud. {startTime.FormatProcessingTime("Elapsed time")}");
        }

        /// <summary>
        /// Weight is 255 / (1 + clamped distance × 255 / MaxRange). With MaxRange 30: distance 0
        /// gives 255, 3 gives about 9.6, and 30 or beyond gives about 0.996.
        /// </summary>
        private double InverseDistanceBasedWeighting(double distance) =>
            255.0 / (1.0 + Math.Clamp(distance, 0.0, MaxRange) * m_WeightingCalculationConstant);
    }
}
