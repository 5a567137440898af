/*
 * Builds one E57 file either from a list of static scans or from a single point cloud, optionally
 * with image poses. E57Processor.Process chooses the path from its settings. E57ProcessorUtilities
 * reads LAS/LAZ points, optionally computes normals oriented against a trajectory spline, reads
 * image poses, and wraps points and images as E57Scan and E57Image objects. Process writes these
 * through E57FileBuilderWrapper: metadata first, then OpenWriter, the writes, and CloseWriter.
 * Each step reports failure as false with an error message, and Process returns at the first
 * failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.DataFiles.Files;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.E57.CSWrapper;
using GarviTor.General.Extensions;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.Interpolants;
using GarviTor.Spatial.PCL;
using GarviTor.Spatial.PointClouds;
using GarviTor.Spatial.Transformations;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.Licensing.Utilities;
using MathNet.Numerics.LinearAlgebra;

#nullable disable
namespace GarviTor.Tools.e57.Common;

/// <summary>
/// Runs one conversion per call, using the settings and logger given at construction; it keeps no
/// other state between calls.
/// </summary>
public class E57Processor
{
    private readonly Logger m_Logger;

    private readonly E57ProcessorSettings m_E57ProcessorSettings;

    public E57Processor(E57ProcessorSettings e57ProcessorSettings, Logger logger)
    {
        m_Logger = logger;
        m_E57ProcessorSettings = e57ProcessorSettings;
    }

    /// <summary>
    /// Returns true once the E57 file is closed and logged. On any failed step it returns false
    /// straight away with that step's message in errorMessage; returning from inside a using block
    /// still disposes the builder wrapper.
    /// </summary>
    public bool Process(out string errorMessage)
    {
        // Normals are only computed when they are requested and a trajectory path is given;
        // without a trajectory the run goes on without normals after a warning.
        bool computeNormals = false;
        if (m_E57ProcessorSettings.ComputePointNormals)
        {
            if (string.IsNullOrEmpty(m_E57ProcessorSettings.TrajectoryFileIn))
            {
                m_Logger.Warning("Normals will not be calculated as no trajectory file has been provided.");
            }
            else
            {
                computeNormals = true;
            }
        }


        // A non-empty static scan list takes priority, so PointCloudFileInPath, the vision file
        // and the split setting are not used on this path.
        if (!string.IsNullOrEmpty(m_E57ProcessorSettings.GsStaticFileIn))
        {
            StaticScanInfoFile staticScanInfoFile = new StaticScanInfoFile(m_E57ProcessorSettings.GsStaticFileIn);

            if (!staticScanInfoFile.Read(out errorMessage))
            {
                return false;
            }

            using (E57FileBuilderWrapper e57FileBuilderWrapper =
                   new E57FileBuilderWrapper(m_Logger))
            {
                // Sensor metadata is set on the wrapper before OpenWriter is called.
                e57FileBuilderWrapper.SetGlobalSensorMetaData(
                    m_E57ProcessorSettings.SensorVendor, m_E57ProcessorSettings.SensorModel,
                    m_E57ProcessorSettings.SensorSerialNumber);

                if (!e57FileBuilderWrapper.OpenWriter(m_E57ProcessorSettings.E57FileOutPath, out errorMessage))
                {
                    return false;
                }

                // Each entry gives one scan, read from its own point cloud file, followed by at
                // most one image that is linked to that scan.
                foreach (var staticScanInfo in staticScanInfoFile.FileContents)
                {
                    var imagePose = new ImagePose(
                        staticScanInfo.ImageFilePath,
                        staticScanInfo.Timestamp,
                        PoseData.ParseFromString(staticScanInfo.ImagePoseString));

                    if (!E57ProcessorUtilities.GetPointCloudData(
                            staticScanInfo.StaticScanFilePath,
                            m_E57ProcessorSettings.PointCloudSubsample,
                            computeNormals,
                            m_E57ProcessorSettings.TrajectoryFileIn,
                            m_E57ProcessorSettings.NearestNeighbourCount,
                            out var pointCloudData,
                            out var pointCount,
                            out errorMessage,
                            m_Logger))
                    {
                        return false;
                    }

                    // Only the position of the image pose goes into the scan pose.
                    var sourcePose = new PoseData(imagePose.X, imagePose.Y, imagePose.Z);

                    // Shifts the points so the scan is stored relative to its pose. For example, a
                    // point at (105, 210, 3) with pose position (100, 200, 0) is written as (5,
                    // 10, 3), and the pose (100, 200, 0) is stored with the scan.
                    PointCloudUtilities.InPlaceTranslateBy(pointCloudData.XValues, pointCloudData.YValues,
                        pointCloudData.ZValues, pointCount, -sourcePose.X, -sourcePose.Y, -sourcePose.Z);

                    var e57Scan = E57ProcessorUtilities.CreateNewScan(pointCloudData, pointCount,
                        Path.GetFileNameWithoutExtension(staticScanInfo.StaticScanFilePath), sourcePose);

                    if (!e57FileBuilderWrapper.Write(e57Scan, out errorMessage))
                    {
                        return false;
                    }

                    if (!string.IsNullOrEmpty(staticScanInfo.ImageFilePath))
                    {
                        // An empty base directory makes Path.Combine in CreateNewImage return the
                        // pose's file name unchanged, and true links the image to the scan written
                        // just before it.
                        var newImage =
                            E57ProcessorUtilities.CreateNewImage(imagePose, string.Empty, true);
                        if (!e57FileBuilderWrapper.Write(newImage, out errorMessage))
                        {
                            return false;
                        }
                    }
                }

                if (!e57FileBuilderWrapper.CloseWriter(out errorMessage))
                {
                    return false;
                }
            }

            m_Logger.Info("Writing E57 file complete: " +
                          $"{m_E57ProcessorSettings.E57FileOutPath}.");
        }
        else
        {
            // imagePoses stays null when no vision file is given, and then no images are written.
            List<ImagePose> imagePoses = null;
            string imageBaseDirectory = string.Empty;
            if (!string.IsNullOrEmpty(m_E57ProcessorSettings.VisionFileInPath))
            {
                if (!E57ProcessorUtilities.ReadVisionFile(
                        m_E57ProcessorSettings.VisionFileInPath,
                        m_E57ProcessorSettings.NthImageSubsample,
                        out imagePoses,
                        out imageBaseDirectory,
                        out errorMessage))
                {
                    return false;
                }
            }

            // The whole cloud is read once here, before the writer opens, and is used by both the
            // single-scan path and the split path.
            if (!E57ProcessorUtilities.GetPointCloudData(
                    m_E57ProcessorSettings.PointCloudFileInPath,
                    m_E57ProcessorSettings.PointCloudSubsample,
                    computeNormals,
                    m_E57ProcessorSettings.TrajectoryFileIn,
                    m_E57ProcessorSettings.NearestNeighbourCount,
                    out var pointCloudData,
                    out var pointCount,
                    out errorMessage,
                    m_Logger))
            {
                return false;
            }

            using (E57FileBuilderWrapper e57FileBuilderWrapper =
                   new E57FileBuilderWrapper(m_Logger))
            {
                e57FileBuilderWrapper.SetGlobalSensorMetaData(
                    m_E57ProcessorSettings.SensorVendor, m_E57ProcessorSettings.SensorModel,
                    m_E57ProcessorSettings.SensorSerialNumber);

                if (!e57FileBuilderWrapper.OpenWriter(m_E57ProcessorSettings.E57FileOutPath,
                        out errorMessage))
                {
                    return false;
                }

                // Splitting needs at least two image poses, because the windows are bounded by
                // midpoints between neighbouring images. With zero or one pose a warning is logged
                // and the cloud is written as one scan.
                bool splitByTime = false;
                if (m_E57ProcessorSettings.SplitPointCloudByTime)
                {
                    if (imagePoses is { Count: > 1 })
                    {
                        splitByTime = true;
                    }
                    else if (string.IsNullOrEmpty(m_E57ProcessorSettings.VisionFileInPath))
                    {
                        m_Logger.Warning(
                            "Cannot split point cloud by vision image: No gs-vision file path found.");
                    }
                    else
                    {
                        m_Logger.Warning("Cannot split point cloud by vision image: No images found.");
                    }
                }

                if (!splitByTime)
                {
                    Vector<double> translation = default;

                    E57Scan e57Scan;

                    // With the limit 10000.0 this decides whether the coordinates should be
                    // shifted and fills translation if so. The scan pose is the negated
                    // translation, so it records the offset that undoes the shift.
                    if (Translations.CheckTranslateToOrigin(pointCloudData.XValues, pointCloudData.YValues,
                            pointCloudData.ZValues, 10000.0, ref translation))
                    {
                        if (!Translations.TranslateBy(translation, pointCloudData.XValues, pointCloudData.YValues,
                                pointCloudData.ZValues, ref errorMessage))
                        {
                            return false;
                        }

                        e57Scan = E57ProcessorUtilities.CreateNewScan(pointCloudData, pointCount,
                            Path.GetFileNameWithoutExtension(m_E57ProcessorSettings.PointCloudFileInPath),
                            new PoseData(-translation[0], -translation[1], -translation[2]));
                    }
                    else
                    {
                        e57Scan = E57ProcessorUtilities.CreateNewScan(pointCloudData, pointCount,
                            Path.GetFileNameWithoutExtension(m_E57ProcessorSettings.PointCloudFileInPath));
                    }

                    if (!e57FileBuilderWrapper.Write(e57Scan, out errorMessage))
                    {
                        return false;
                    }

                    // Every image pose is written after the single scan, and each is linked to
                    // that scan.
                    if (imagePoses != null)
                    {
                        foreach (var imagePose in imagePoses)
                        {
                            var newImage = E57ProcessorUtilities.CreateNewImage(imagePose, imageBaseDirectory, true);
                            if (!e57FileBuilderWrapper.Write(newImage, out errorMessage))
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    // Orders point indices by ascending GPS time and leaves the point arrays
                    // themselves in their original order.
                    var sortedIndices = Enumerable.ToArray<int>(Enumerable.Range(0, pointCount));
                    Array.Sort(sortedIndices, (i, j)
                        => pointCloudData.GpsTime[i] < pointCloudData.GpsTime[j] ? -1 : 1);


                    // Images are put in time order so that each window's boundaries follow the
                    // images in sequence.
                    imagePoses = Enumerable.ToList<ImagePose>(Enumerable.OrderBy<ImagePose, double>(imagePoses, x => x.Time));

                    // start is the next unassigned position in sortedIndices, and index is the
                    // position of the current image in imagePoses.
                    int start = 0, index = 0;
                    bool allPointsAssigned = pointCount <= start;
                    bool linkToLastScan = false;

                    foreach (var imagePose in imagePoses)
                    {
                        if (!allPointsAssigned)
                        {
                            var windowIndexList = new List<int>();
                            // The last image takes every remaining point whatever its time, so no
                            // point is left out once a window is reached.
                            if (index + 1 == imagePoses.Count)
                            {
                                do
                                {
                                    windowIndexList.Add(sortedIndices[start++]);
                                } while (start < pointCount);
                            }
                            else
                            {
                                // A window runs up to the midpoint between this image and the next
                                // one. With images at times 10 and 12, the boundary is 11, so
                                // unassigned points with times up to 11 go to the first image. Any
                                // points earlier than the first image also fall into its window.
                                double timestamp =
                                    (imagePose.Time + imagePoses[index + 1].Time) / 2.0;

                                // When the next unassigned point is already past the boundary,
                                // this image's window stays empty.
                                if (pointCloudData.GpsTime[sortedIndices[start]] <= timestamp)
                                {
                                    do
                                    {
                                        windowIndexList.Add(sortedIndices[start++]);
                                    } while (start < pointCount && pointCloudData.GpsTime[sortedIndices[start]] <= timestamp);
                                }
                            }

                            // After all points are assigned, later images get no scan and are
                            // written unlinked.
                            allPointsAssigned = pointCount <= start;
                            // An image whose window is empty gets no scan and is written with
                            // linkToLastScan false.
                            if (windowIndexList.Count > 0)
                            {
                                linkToLastScan = true;
                                var windowIndices = windowIndexList.ToArray();
                                var pose = new PoseData(
                                    imagePose.X,
                                    imagePose.Y,
                                    imagePose.Z);

                                // Only this window's points are shifted to be relative to the
                                // image position. Windows do not overlap, so each point is shifted
                                // once.
                                PointCloudUtilities.InPlaceTranslateBy(pointCloudData.XValues,
                                    pointCloudData.YValues, pointCloudData.ZValues, windowIndices, windowIndices.Length,
                                    -pose.X, -pose.Y, -pose.Z);

                                // Window scans are written without a name.
                                var windowScan = E57ProcessorUtilities.CreateNewScan(pointCloudData, windowIndices,
                                    windowIndices.Length, null, pose);

                                if (!e57FileBuilderWrapper.Write(windowScan, out errorMessage))
                                {
                                    return false;
                                }
                            }
                        }

                        var newImage = E57ProcessorUtilities.CreateNewImage(imagePose, imageBaseDirectory, linkToLastScan);
                        if (!e57FileBuilderWrapper.Write(newImage, out errorMessage))
                        {
                            return false;
                        }

                        // Reset so the next image links only if it gets a scan of its own.
                        linkToLastScan = false;
                        index++;
                    }
                }

                if (!e57FileBuilderWrapper.CloseWriter(out errorMessage))
                {
                    return false;
                }
            }

            m_Logger.Info("Writing E57 file complete: " +
                          $"{m_E57ProcessorSettings.E57FileOutPath}.");
        }

        return true;
    }
}

/// <summary>
/// Holds the input paths, output path, subsampling, normal and splitting options, and sensor
/// metadata that E57Processor reads.
/// </summary>
public class E57ProcessorSettings
{
    public string PointCloudFileInPath { get; set; } = string.Empty;

    public string GsStaticFileIn { get; set; } = string.Empty;

    public string E57FileOutPath { get; set; } = string.Empty;

    public string TrajectoryFileIn { get; set; } = string.Empty;

    public string VisionFileInPath { get; set; } = string.Empty;

    /// <summary>
    /// Values of 1 or less keep every image pose; see ReadVisionFile.
    /// </summary>
    public int NthImageSubsample { get; set; } = 1;

    public uint PointCloudSubsample { get; set; } = 1u;

    /// <summary>
    /// Number of neighbouring points passed to the normal computation.
    /// </summary>
    public uint NearestNeighbourCount { get; set; } = 150u;

    public bool ComputePointNormals { get; set; }

    public bool SplitPointCloudByTime { get; set; }

    public string SensorVendor { get; set; } = "GarviTor";

    public string SensorModel { get; set; } = "GarviTorZEB";

    public string SensorSerialNumber { get; set; } = "00000000";
}

public static class E57ProcessorUtilities
{
    /// <summary>
    /// If the coordinates need a shift, the normals are computed on the translated values, and the
    /// trajectory spline is built with the same transformation so that both are in one frame.
    /// Otherwise both use the coordinates as read. Only the three normal arrays are stored back
    /// into pointCloudData, and any failure returns false before they are set.
    /// </summary>
    public static bool ComputePointNormals(string trajFile, uint neighboursToSearch, ref PointCloudData pointCloudData,
        out string errorMessage, Logger? logger = null)
    {
        logger?.Info("Computing point normals...");
        // Start time, used to log the elapsed time when the computation finishes.
        var now = DateTime.Now;

        CubicHermiteSpline<GeoXYZDataPoint> trajectorySpline = default;

        double[] normalsX, normalsY, normalsZ;

        if (Translations.CheckTranslateToOrigin(
                pointCloudData.XValues, pointCloudData.YValues,
                pointCloudData.ZValues,
                out var translation))
        {
            if (!Translations.TranslateBy(translation,
                    pointCloudData.XValues, pointCloudData.YValues, pointCloudData.ZValues,
                    out var translatedXValues, out var translatedYValues, out var translatedZValues, out errorMessage))
            {
                return false;
            }

            var transformMatrix = Translations.ToTransformationMatrix(translation);

            var trajectoryDataFile = new TrajectoryDataFile(trajFile);

            if (!trajectoryDataFile.CreateTrajectorySpline(transformMatrix, out trajectorySpline, out errorMessage))
            {
                return false;
            }

            if (!CalculateNormalsToTrajectory(
                    translatedXValues, translatedYValues, translatedZValues,
                    pointCloudData.GpsTime, neighboursToSearch, trajectorySpline,
                    out normalsX, out normalsY, out normalsZ, out errorMessage))
            {
                return false;
            }
        }
        else
        {
            var trajectoryDataFile = new TrajectoryDataFile(trajFile);

            if (!trajectoryDataFile.CreateTrajectorySpline(out trajectorySpline, out errorMessage))
            {
                return false;
            }

            if (!CalculateNormalsToTrajectory(
                    pointCloudData.XValues, pointCloudData.YValues, pointCloudData.ZValues,
                    pointCloudData.GpsTime, neighboursToSearch, trajectorySpline,
                    out normalsX, out normalsY, out normalsZ, out errorMessage))
            {
                return false;
            }
        }

        pointCloudData.NormalX = normalsX;
        pointCloudData.NormalY = normalsY;
        pointCloudData.NormalZ = normalsZ;

        logger?.Info($"Computing point normals complete. {now.FormatProcessingTime("Elapsed time")}");
        return true;
    }

    /// <summary>
    /// Estimates each point's normal from its neighbours, then orients the normals using the
    /// trajectory spline and each point's GPS time. The estimated arrays are passed in both as
    /// input and as the ref outputs of the orientation step.
    /// </summary>
    private static bool CalculateNormalsToTrajectory(
        double[] cloudXs, double[] cloudYs, double[] cloudZs, double[] gpsTime,
        uint neighboursToSearch, CubicHermiteSpline<GeoXYZDataPoint> trajectorySpline,
        out double[] normalsX, out double[] normalsY, out double[] normalsZ, out string errorMessage)
    {
        if (!DllWrapper.CalculateNormals(
                cloudXs, cloudYs, cloudZs, neighboursToSearch,
                out normalsX, out normalsY, out normalsZ, out errorMessage))
        {
            return false;
        }

        if (!NormalsUtilities.OrientateNormalsToTrajectory(
                cloudXs, cloudYs, cloudZs, gpsTime, normalsX, normalsY, normalsZ,
                cloudXs.Length, trajectorySpline, ref normalsX, ref normalsY, ref normalsZ, ref errorMessage))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// When reading fails, the outputs are null and 0. When the normal computation fails,
    /// pointCloudData and pointCount already hold the points that were read, and false is returned.
    /// </summary>
    public static bool GetPointCloudData(
        string pointCloudFileInPath, uint pointCloudSubsample, bool computePointNormals,
        string trajectoryFileIn, uint neighboursToSearch,
        out PointCloudData? pointCloudData, out int pointCount, out string errorMessage, Logger? logger = null)
    {
        if (!ReadLazFile(pointCloudFileInPath, pointCloudSubsample, out var reader, out errorMessage, logger))
        {
            pointCloudData = null;
            pointCount = 0;
            return false;
        }

        pointCloudData = reader.Points;
        pointCount = reader.Count;

        if (computePointNormals &&
            !ComputePointNormals(trajectoryFileIn, neighboursToSearch, ref pointCloudData, out errorMessage, logger))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Forwards the logger's Info method to the LASZ reader when a logger is given. A file that
    /// reads successfully but yields no points is treated as an error.
    /// </summary>
    public static bool ReadLazFile(string pointCloudFileInPath, uint pointCloudSubsample,
        out AllDataPointReader reader, out string errorMessage, Logger? logger = null)
    {
        reader = new AllDataPointReader();

        Action<string>? logLaszAction = null;
        if (logger != null)
        {
            logLaszAction = logger.Info;
        }

        if (!LASZFileReadWrite.ReadLASZFile(pointCloudFileInPath, pointCloudSubsample, reader, out _, out errorMessage,
                logLaszAction))
        {
            return false;
        }

        if (reader.Count < 1)
        {
            errorMessage = $"No points found in input file: {pointCloudFileInPath}";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Image paths are resolved against the vision file's own directory combined with the base path
    /// from its metadata, and that directory must exist. Keeps every nth pose: with 10 poses and n
    /// = 3, indices 0, 3, 6 and 9 give 4 poses.
    /// </summary>
    public static bool ReadVisionFile(
        string gsVisionFilePath, int nthImageSubsample, out List<ImagePose>? imagePoses,
        out string? imageBaseDirectory, out string errorMessage)
    {
        imagePoses = null;
        imageBaseDirectory = null;

        if (!ReadFile(gsVisionFilePath, out var imagePoseFileContents, out errorMessage))
        {
            return false;
        }

        imageBaseDirectory = Path.Combine(
            Path.GetDirectoryName(gsVisionFilePath), imagePoseFileContents.MetaData.FileInfo.ImageBasePath);
        if (!Directory.Exists(imageBaseDirectory))
        {
            errorMessage = $"Image file directory could not be found: {imageBaseDirectory}";
            return false;
        }

        if (nthImageSubsample > 1)
        {
            var ipCount = imagePoseFileContents.ImagePoseData.Count;
            imagePoses = new List<ImagePose>(ipCount / nthImageSubsample);
            for (int i = 0; i < ipCount; i += nthImageSubsample)
            {
                imagePoses.Add(imagePoseFileContents.ImagePoseData[i]);
            }
        }
        else
        {
            // With no subsampling, the list from the file contents is returned as it is.
            imagePoses = imagePoseFileContents.ImagePoseData;
        }

        return true;
    }

    /// <summary>
    /// Joins the base directory with the pose's file name, attaches the pose and sets the
    /// acquisition time from the pose time.
    /// </summary>
    public static E57Image CreateNewImage(ImagePose image, string? imageBaseDirectory, bool linkToLastScan)
    {
        E57Image newImage =
            new E57Image(Path.Combine(imageBaseDirectory, image.FileName), linkToLastScan)
            {
                Pose = image
            };

        newImage.SetAcquisitionTime(image.Time);

        return newImage;
    }

    /// <summary>
    /// Wraps the first pointCount points of the cloud as a scan. A missing pose becomes a pose at
    /// the origin.
    /// </summary>
    public static E57Scan CreateNewScan(PointCloudData pointCloudData, int pointCount, string? scanName,
        PoseData? poseData = null)
    {
        if (poseData == null)
        {
            poseData = new PoseData(0.0, 0.0, 0.0);
        }

        E57Scan newScan = new E57Scan(new E57PointCloudData(pointCloudData),
            pointCount)
        {
            Pose = poseData,
            ScanName = scanName
        };

        return newScan;
    }


    /// <summary>
    /// Wraps only the points at the first countOfIndices entries of indicesToWrite as a scan. A
    /// missing pose becomes a pose at the origin.
    /// </summary>
    public static E57Scan CreateNewScan(PointCloudData pointCloudData, int[] indicesToWrite, int countOfIndices,
        string scanName, PoseData? poseData = null)
    {
        if (poseData == null)
        {
            poseData = new PoseData(0.0, 0.0, 0.0);
        }

        E57Scan newScan = new E57Scan(new E57PointCloudData(pointCloudData),
            indicesToWrite, countOfIndices)
        {
            Pose = poseData,
            ScanName = scanName
        };

        return newScan;
    }
}

/// <summary>
/// Gives the application title and product descriptions for this tool to the licensing base class.
/// </summary>
public class E57ToolInfo : ApplicationLicenceInfo
{
    public override string ApplicationTitle => "GarviTor e57 Tool";

    public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.e57;

    public override VelnonorLicensing.ProductDescription VelnonorProductDescription =>
        VelnonorLicensing.GetLatestSceneProductDescription();
}
