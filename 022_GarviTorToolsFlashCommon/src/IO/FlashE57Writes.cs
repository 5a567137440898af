/*
 * Writes E57 files from LAS/LAZ point clouds. It reads static scans and an optional extra mobile
 * cloud, turns them into E57 scan and image objects, and writes them through
 * E57Writer.WriteE57Structure, which calls back into a local WriterFunc holding the open
 * E57FileBuilderWrapper. The overloads without a builder open their own output file and delegate
 * to the overloads that take one. Results come back through a captured manifest entry holding the
 * UUID and scan name. A static scan is written as structured data when a temporary
 * structured-indices file exists for it, and its spherical and row/column bounds are then
 * overridden. Each method stops and returns false with an error message at the first failed step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.DataFiles.Files;
using GarviTor.E57.CSWrapper;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LASZFiles;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PointClouds;

#nullable enable
namespace GarviTor.Tools.Flash.Common.IO
{
    public static partial class FlashE57Writes
    {
        /// <summary>
        /// Writes every scan into the single file at PointCloudFileOutPath. The additional mobile
        /// cloud goes first when E57AdditionalPointCloudFileIn is set, then the static scans in
        /// list order. On failure e57ScanInfoList is null and nothing is reported about scans
        /// already written.
        /// </summary>
        public static bool WriteE57UsingStructureIndicesFiles(FlashProcessorSettings flashProcessorSettings, List<StaticScanInfo> staticScans, Logger logger,
            out List<E57ManifestScanInfo>? e57ScanInfoList, out string errorMessage, ColouriserProcessorSettings colouriserProcessorSettings, ImagePoseFileContents imagePoseFileContents)
        {
            // The local WriterFunc fills this list while WriteE57Structure runs, so it is only
            // handed out after that call has returned successfully.
            var proxyScanInfoList = new List<E57ManifestScanInfo>();
            if (!E57Writer.WriteE57Structure(logger, WriterFunc, flashProcessorSettings.PointCloudFileOutPath, out errorMessage, flashProcessorSettings.SensorVendor, flashProcessorSettings.SensorModel, flashProcessorSettings.SensorSerialNumber))
            {
                e57ScanInfoList = null;
                return false;
            }

            e57ScanInfoList = proxyScanInfoList;
            return true;

            // Callback run by WriteE57Structure with the open builder; any false return aborts the
            // whole file write and its message becomes errorMessage.
            bool WriterFunc(E57FileBuilderWrapper e57Writer, out string errorMsg)
            {
                errorMsg = string.Empty;
                if (!string.IsNullOrEmpty(flashProcessorSettings.E57AdditionalPointCloudFileIn))
                {
                    if (!WriteE57MobileScan(e57Writer, flashProcessorSettings, colouriserProcessorSettings, imagePoseFileContents, logger,
                            out var proxyScanInfo, out errorMsg))
                        return false;

                    // Entries that fail IsValid are left out of the returned list, even though the
                    // scan itself has already been written to the file.
                    if (proxyScanInfo.IsValid())
                    {
                        proxyScanInfoList.Add(proxyScanInfo);
                    }
                }

                for (int i = 0; i < staticScans.Count; i++)
                {
                    var staticScan = staticScans[i];
                    // PrepareStaticScanData already moves the points into the scan's own frame
                    // when ScanPose is set, so the write below passes applyScanPose false to keep
                    // the pose from being applied a second time.
                    if (!PrepareStaticScanData(flashProcessorSettings, staticScan, logger, out var pointData, out errorMsg))
                        return false;

                    // A null index array with the full array length writes every point in stored
                    // order.
                    if (!WriteE57Static(e57Writer, flashProcessorSettings, pointData, null, pointData.XValues.Length, staticScan,
                            out var staticScanProxyInfo, out errorMsg, false))
                        return false;

                    if (staticScanProxyInfo.IsValid())
                    {
                        proxyScanInfoList.Add(staticScanProxyInfo);
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Writes the additional cloud as one mobile scan with no pose, then optionally its images,
        /// into an already open builder. The manifest entry is created up front, so it is non-null
        /// even when the method fails.
        /// </summary>
        public static bool WriteE57MobileScan(E57FileBuilderWrapper e57Writer,
            FlashProcessorSettings flashProcessorSettings, ColouriserProcessorSettings colouriserProcessorSettings, ImagePoseFileContents imagePoseFileContents, Logger logger,
            out E57ManifestScanInfo e57ManifestScanInfo, out string errorMessage)
        {
            e57ManifestScanInfo = new E57ManifestScanInfo(ScanType.Mobile);
            var allPointReader = new AllDataPointReader();
            if (!LASZFileReadWrite.ReadLASZFile(flashProcessorSettings.E57AdditionalPointCloudFileIn, allPointReader, out _, out errorMessage, logger.Info,
                    "mobile"))
                return false;

            var pointCloud = new E57PointCloudData(allPointReader.Points);
            // The scan is named after the input file without its extension. No pose is given, so
            // the points keep the coordinates they were read with.
            var e57Scan = CreateE57ScanObject(pointCloud, allPointReader.Count, Path.GetFileNameWithoutExtension(flashProcessorSettings.E57AdditionalPointCloudFileIn), null, flashProcessorSettings);

            if (!e57Writer.Write(e57Scan, out errorMessage))
                return false;

            // The UUID is read straight after the scan write, so it belongs to this scan. The
            // image writes below must come after this read.
            if (!e57Writer.GetLastScanUUID(out var uuid, out errorMessage))
                return false;
            e57ManifestScanInfo.Uuid = uuid;
            e57ManifestScanInfo.Name = e57Scan.ScanName;
            if (flashProcessorSettings.E57AttachImagesToAdditionalCloud && imagePoseFileContents?.ImagePoseData != null)
            {
                var imageDirectory = FlashProcessorUtilities.GetImageDirectory(imagePoseFileContents, colouriserProcessorSettings);
                // Each written image gets a JSON role description looked up by its ImageType;
                // ExtendedRange images are skipped by the loop.
                var imageDescriptions = new Dictionary<ImageType, string>() { { ImageType.OdometryPath, @"{""role"": ""Garvitor_OdometryPath""}" }, { ImageType.PointOfInterest, @"{""role"": ""Garvitor_PointOfInterest""}" } };

                foreach (var imagePose in imagePoseFileContents.ImagePoseData)
                    if (imagePose.ImageType != ImageType.ExtendedRange)
                    {
                        var e57Image = CreateE57ImageObject(imageDirectory, imagePose);
                        e57Image.ImageDescription = imageDescriptions[imagePose.ImageType!.Value];
                        if (!e57Writer.Write(e57Image, out errorMessage))
                            return false;
                    }
            }
            return true;
        }
        /// <summary>
        /// Standalone variant that writes the mobile scan to its own .e57 file. The file sits in
        /// the directory of PointCloudFileOutPath and is named after the additional cloud file,
        /// e.g. out/result.laz plus in/walk.laz gives out/walk.e57.
        /// </summary>
        public static bool WriteE57MobileScan(
            FlashProcessorSettings flashProcessorSettings, ColouriserProcessorSettings colouriserProcessorSettings, ImagePoseFileContents imagePoseFileContents, Logger logger,
            out E57ManifestScanInfo e57ManifestScanInfo, out string errorMessage)
        {
            E57ManifestScanInfo? manifest = null;
            if (!E57Writer.WriteE57Structure(logger, WriterFunc,
                    Path.Combine(Path.GetDirectoryName(flashProcessorSettings.PointCloudFileOutPath), Path.GetFileNameWithoutExtension(flashProcessorSettings.E57AdditionalPointCloudFileIn) + ".e57"),
                    out errorMessage,
                    flashProcessorSettings.SensorVendor, flashProcessorSettings.SensorModel, flashProcessorSettings.SensorSerialNumber))
            {
                e57ManifestScanInfo = null;
                return false;
            }

            // The null-forgiving operator relies on a successful WriteE57Structure having invoked
            // WriterFunc, which is the only place manifest is assigned.
            e57ManifestScanInfo = manifest!;
            return true;

            bool WriterFunc(E57FileBuilderWrapper e57Writer, out string errorMsg)
                => WriteE57MobileScan(e57Writer, flashProcessorSettings, colouriserProcessorSettings, imagePoseFileContents, logger, out manifest, out errorMsg);
        }

        /// <summary>
        /// Convenience form that writes all of the first countOfPointsToWrite points, with no index
        /// subset, to the scan's own file.
        /// </summary>
        public static bool WriteE57Static(FlashProcessorSettings flashProcessorSettings, E57PointCloudData pointData, int countOfPointsToWrite, StaticScanInfo staticScanInfo,
            Logger logger, out E57ManifestScanInfo e57ManifestScanInfo, out string errorMessage, bool applyScanPose = true)
            => WriteE57Static(flashProcessorSettings, pointData, null, countOfPointsToWrite, staticScanInfo, logger, out e57ManifestScanInfo, out errorMessage, applyScanPose);

        /// <summary>
        /// Writes one static scan, and its image if it has one, into an open builder. When
        /// pointsToWrite is given, only those indices are transformed and written.
        /// </summary>
        public static bool WriteE57Static(E57FileBuilderWrapper e57Writer,
            FlashProcessorSettings flashProcessorSettings, E57PointCloudData pointData, int[]? pointsToWrite, int countOfPointsToWrite, StaticScanInfo staticScanInfo,
            out E57ManifestScanInfo e57ManifestScanInfo, out string errorMessage, bool applyScanPose = true)
        {
            // InPlaceSetAsOrigin changes the caller's coordinate arrays, so calling this twice on
            // the same data with applyScanPose true would transform the points twice.
            if (applyScanPose && staticScanInfo.ScanPose != null)
            {
                if (pointsToWrite == null)
                    PointCloudUtilities.InPlaceSetAsOrigin(staticScanInfo.ScanPose, pointData.XValues, pointData.YValues, pointData.ZValues, countOfPointsToWrite);
                else
                    PointCloudUtilities.InPlaceSetAsOrigin(staticScanInfo.ScanPose, pointData.XValues, pointData.YValues, pointData.ZValues, pointsToWrite, countOfPointsToWrite);
            }

            e57ManifestScanInfo = new E57ManifestScanInfo(ScanType.Static);
            var e57Scan = CreateE57ScanObject(pointData, pointsToWrite, countOfPointsToWrite, Path.GetFileNameWithoutExtension(staticScanInfo.StaticScanFilePath), staticScanInfo.ScanPose, flashProcessorSettings);

            if (!e57Writer.Write(e57Scan, out errorMessage))
                return false;

            if (!e57Writer.GetLastScanUUID(out var uuid, out errorMessage))
                return false;
            e57ManifestScanInfo.Uuid = uuid;
            e57ManifestScanInfo.Name = e57Scan.ScanName;

            // The image pose is parsed from ImagePoseString and timed with the scan's Timestamp.
            // Its stored file name is the bare file name of ImageFilePath.
            if (!string.IsNullOrEmpty(staticScanInfo.ImageFilePath))
            {
                var poseData = PoseData.ParseFromString(staticScanInfo.ImagePoseString);
                var e57Image = CreateE57ImageObject(new ImagePose(Path.GetFileName(staticScanInfo.ImageFilePath), staticScanInfo.Timestamp, poseData),
                    staticScanInfo.ImageFilePath);

                if (!e57Writer.Write(e57Image, out errorMessage))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Opens an E57 file at staticScanInfo.StaticScanFilePath itself and writes the single
        /// static scan through the builder overload above.
        /// </summary>
        public static bool WriteE57Static(FlashProcessorSettings flashProcessorSettings,
            E57PointCloudData pointData, int[]? pointsToWrite, int countOfPointsToWrite, StaticScanInfo staticScanInfo, Logger logger,
            out E57ManifestScanInfo e57ManifestScanInfo, out string errorMessage, bool applyScanPose = true)
        {
            E57ManifestScanInfo? manifest = null;
            if (!E57Writer.WriteE57Structure(logger, WriterFunc, staticScanInfo.StaticScanFilePath,
                    out errorMessage,
                    flashProcessorSettings.SensorVendor, flashProcessorSettings.SensorModel, flashProcessorSettings.SensorSerialNumber))
            {
                e57ManifestScanInfo = null;
                return false;
            }

            // As in the mobile variant, manifest is only set inside WriterFunc, so this assumes
            // the callback ran whenever WriteE57Structure reports success.
            e57ManifestScanInfo = manifest!;
            return true;

            bool WriterFunc(E57FileBuilderWrapper e57Writer, out string errorMsg)
                => WriteE57Static(e57Writer, flashProcessorSettings, pointData, pointsToWrite, countOfPointsToWrite, staticScanInfo, out manifest, out errorMsg, applyScanPose);
        }

        /// <summary>
        /// Resolves the image file inside imageDirectory by the pose's FileName before building the
        /// image object.
        /// </summary>
        public static E57Image CreateE57ImageObject(string imageDirectory, ImagePose imagePose)
        {
            var imageFilePath = Path.Combine(imageDirectory, imagePose.FileName);
            return CreateE57ImageObject(imagePose, imageFilePath);
        }
        /// <summary>
        /// The acquisition time is taken from the pose's Time, so the image timestamp and pose
        /// always come from the same ImagePose.
        /// </summary>
        public static E57Image CreateE57ImageObject(ImagePose imagePose, string imageFilePath)
        {
            var e57Image = new E57Image(imageFilePath, true)
                {
                    Pose = imagePose
                };
            e57Image.SetAcquisitionTime(imagePose.Time);
            return e57Image;
        }
        /// <summary>
        /// Overload for writing the first pointsToWriteCount points without an index subset.
        /// </summary>
        public static E57Scan CreateE57ScanObject(E57PointCloudData pointData, int pointsToWriteCount, string? scanName, PoseData? pose, FlashProcessorSettings flashProcessorSettings)
            => CreateE57ScanObject(pointData, null, pointsToWriteCount, scanName, pose, flashProcessorSettings);

        public static E57Scan CreateE57ScanObject(E57PointCloudData pointData, int[]? pointIndicesToWrite, int pointsToWriteCount, string? scanName, PoseData pose, FlashProcessorSettings flashProcessorSettings)
        {
            var e57Scan = new E57Scan(pointData, pointIndicesToWrite, pointsToWriteCount)
                {
                    ScanName = scanName,
                    Pose = pose
                };

            // RowIndices being present marks structured data. The range bound runs from 0 to the
            // farthest valid point, elevation from -π/2 to π/2 and azimuth from 0 to 2π. Rows run
            // 0..WidthResolution/2-1 and columns 0..WidthResolution-1; for example, 2048 gives
            // rows 0..1023 and columns 0..2047, and with integer division 2047 gives rows 0..1022.
            if (pointData.RowIndices != null)
            {
                e57Scan.OverrideSphericalBounds(0, GetMaximumPointRange(pointData), -Math.PI / 2, Math.PI / 2, 0, 2 * Math.PI);
                e57Scan.OverrideStructuredRowColumnIndexBounds(0, flashProcessorSettings.WidthResolution / 2 - 1, 0, flashProcessorSettings.WidthResolution - 1);
            }

            return e57Scan;
        }

        /// <summary>
        /// Reads a static LAZ file, moves its points into the scan frame, and attaches structured
        /// indices when a temporary file exists. An unreadable structure file only logs warnings,
        /// and the method still returns true with unstructured data.
        /// </summary>
        static bool PrepareStaticScanData(FlashProcessorSettings flashProcessorSettings, StaticScanInfo staticScan, Logger logger, out E57PointCloudData? pointData, out string errorMessage)
        {
            var allPointReader = new AllDataPointReader();
            if (!LASZFileReadWrite.ReadLASZFile(staticScan.StaticScanFilePath, allPointReader, out _, out errorMessage, null, "input"))
            {
                pointData = null;
                return false;
            }

            if (staticScan.ScanPose != null)
                PointCloudUtilities.InPlaceSetAsOrigin(staticScan.ScanPose, allPointReader.Points.XValues, allPointReader.Points.YValues, allPointReader.Points.ZValues, allPointReader.Count);

            pointData = new E57PointCloudData(allPointReader.Points);

            var structureFilePath = FlashStructuredIndicesReadWrite.TemporaryStructureIndicesFileName(staticScan.StaticScanFilePath);
            if (File.Exists(structureFilePath))
            {
                if (!FlashStructuredIndicesReadWrite.ConsumeTemporaryStructuredIndices(logger, structureFilePath, ref pointData, out errorMessage))
                {
                    logger.Warning($"{errorMessage} {structureFilePath}");
                    logger.Warning("A temporary structured indices file could be found but could not be read, an unstructured point cloud will be written.");
                }
                else if (allPointReader.Count != pointData.XValues.Length)
                {
                    // When consuming the structured indices grows the arrays, the extra entries
                    // are handed to UpdateInvalidStates. For example, 1000 points read and 1200
                    // after consuming gives a call with start 1000 and count 200.
                    UpdateInvalidStates(allPointReader.Count, pointData.XValues.Length - allPointReader.Count, ref pointData);
                }
            }

            return true;
        }

        /// <summary>
        /// Compares squared norms and takes a single square root at the end; points (3,4,0) and
        /// (1,1,1) give 25 and 3, so the result is 5. An empty cloud gives 0.
        /// </summary>
        static double GetMaximumPointRange(E57PointCloudData pointData)
        {
            var maximumRange = 0.0;
            var nextIndex = 0;
            var length = pointData.XValues.Length;
            if (pointData.CartesianInvalidStates == null)
            {
                for (; nextIndex < length; ++nextIndex)
                {
                    var range = PointUtilities.SqNorm(pointData.XValues[nextIndex], pointData.YValues[nextIndex], pointData.ZValues[nextIndex]);
                    if (range > maximumRange) maximumRange = range;
                }
            }
            else
            {
                // With invalid states present, the loop ends at the first point marked Invalid, so
                // only the points before it count toward the maximum.
                for (; nextIndex < length && pointData.CartesianInvalidStates[nextIndex] != E57CoordinateInvalidState.Invalid; ++nextIndex)
                {
                    var range = PointUtilities.SqNorm(pointData.XValues[nextIndex], pointData.YValues[nextIndex], pointData.ZValues[nextIndex]);
                    if (range > maximumRange) maximumRange = range;
                }
            }

            return Math.Sqrt(maximumRange);
        }

    }
}
