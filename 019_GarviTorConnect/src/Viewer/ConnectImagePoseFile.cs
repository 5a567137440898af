/*
 * Reads and writes JSON image pose files with the ".gs-vision" extension, using nested classes
 * whose JsonProperty names mirror the file layout. WriteFile checks an ImagePoseFileProperties,
 * makes the image paths relative to their shared parent folder, fills version-specific calibration
 * metadata and serializes the whole tree as indented JSON. ReadFile deserializes a file and
 * rejects it if it has no image poses. GetRPHOffsets first parses the version string, then
 * validates the calibration block for that version, then pulls roll, pitch and heading from where
 * that version stores them.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using GarviTor.General;
using GarviTor.General.Extensions;
using GarviTor.General.JsonUtilities;
using GarviTor.Spatial.DataStructures;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GarviTor.Connect.Viewer
{
    public class ConnectImagePoseFile
    {
        /// <summary>
        /// HasAGSVisionExtension compares this against a lower-cased extension, so the value must
        /// stay lower case for the match to succeed.
        /// </summary>
        public static string GSVisionFileExtension { get; } = ".gs-vision";
        /// <summary>
        /// These operation IDs go into each transform's "operation" field, and the readers below
        /// match them by exact string.
        /// </summary>
        public static string RotationOperationID { get; } = "rotation";
        public static string TranslateOperationID { get; } = "translate";
        public static string OffsetRotationOperationID { get; } = "offsetRotation";

        #region file contents classes - requires matching JSON structure

        /// <summary>
        /// Root object of the file: a "metadata" block plus the "images" array of per-image poses.
        /// </summary>
        public class ImagePoseFileContents
        {
            [JsonProperty(PropertyName = "metadata")]
            public ImagePoseFileMetadata MetaData { get; set; }

            [JsonProperty(PropertyName = "images")]
            public List<ImagePose> ImagePoseData { get; set; }
        }

        public class ImagePoseFileMetadata
        {
            /// <summary>
            /// There is no setter, so every written file gets the same format string, and a value
            /// read from a file cannot change it.
            /// </summary>
            [JsonProperty(PropertyName = "format")]
            public string Format => "gs-vision";

            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }

            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }

            [JsonProperty(PropertyName = "description")]
            public string Description { get; set; }

            /// <summary>
            /// Seconds since the Unix epoch, set by WriteFile when the metadata is built.
            /// </summary>
            [JsonProperty(PropertyName = "createdTime")]
            public int CreatedTime { get; set; }

            /// <summary>
            /// Computed each time the getter runs, so the written value is the moment of
            /// serialization, not a stored field.
            /// </summary>
            [JsonProperty(PropertyName = "modifiedTime")]
            public int ModifiedTime => (int) DateTime.Now.ToUnixSeconds();

            [JsonProperty(PropertyName = "source")]
            public DataSource Source { get; set; }

            [JsonProperty(PropertyName = "files")]
            public FileInformation FileInfo { get; set; }

            [JsonProperty(PropertyName = "system")]
            public SystemInformation SystemInfo { get; set; }
        }

        public class DataSource
        {
            private const PoseFileScannerType s_DefaultScannerType = PoseFileScannerType.Orbis;

            /// <summary>
            /// Computed from the running entry assembly at serialization time, so it names
            /// whichever executable writes the file.
            /// </summary>
            [JsonProperty(PropertyName = "product")]
            public string Product => Path.GetFileName(Assembly.GetEntryAssembly().CodeBase);

            [JsonProperty(PropertyName = "productVersion")]
            public string ProductVersion => FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location)
                .ProductVersion;

            [JsonProperty(PropertyName = "cameraDevice")]
            public string Device { get; set; }

            [JsonProperty(PropertyName = "cameraDeviceVersion")]
            public string DeviceVersion { get; set; }

            [JsonProperty(PropertyName = "zebTraj")]
            public string ZebTrajectoryFileName { get; set; }

            [JsonProperty(PropertyName = "zebCloud")]
            public string CloudFileName { get; set; }

            [JsonProperty(PropertyName = "scannerType", NullValueHandling = NullValueHandling.Ignore)]
            [JsonConverter(typeof(StringEnumConverter))]
            public PoseFileScannerType? ScannerType { get; set; } = s_DefaultScannerType;
        }

        public class FileInformation
        {
            [JsonProperty(PropertyName = "imageBasePath")]
            public string ImageBasePath { get; set; }
        }

        public class SystemInformation
        {
            [JsonProperty(PropertyName = "frame")]
            public string Frame { get; set; }

            [JsonProperty(PropertyName = "systemCalibration", NullValueHandling = NullValueHandling.Ignore)]
            public PoseData SystemCalibration { get; set; }

            [JsonProperty(PropertyName = "calibrationAdjustment", NullValueHandling = NullValueHandling.Ignore)]
            public PoseData CalibrationAdjustment { get; set; }

            [JsonProperty(PropertyName = "leverArm", NullValueHandling = NullValueHandling.Ignore)]
            public PoseData LeverArms { get; set; }

            [JsonProperty(PropertyName = "calibration", NullValueHandling = NullValueHandling.Ignore)]
            public PoseData Calibration { get; set; }

            [JsonProperty(PropertyName = "transformOperations", NullValueHandling = NullValueHandling.Ignore)]
            public List<TransformOperation> TransformOperations { get; set; }
        }

        public class TransformOperation
        {
            [JsonProperty(PropertyName = "operation")]
            public string Operation { get; set; }

            [JsonProperty(PropertyName = "payload")]
            public TransformPayload Payload { get; set; }
        }

        public class TransformPayload
        {
            [JsonProperty(PropertyName = "x", NullValueHandling = NullValueHandling.Ignore)]
            public double? X { get; set; }

            [JsonProperty(PropertyName = "y", NullValueHandling = NullValueHandling.Ignore)]
            public double? Y { get; set; }

            [JsonProperty(PropertyName = "z", NullValueHandling = NullValueHandling.Ignore)]
            public double? Z { get; set; }

            [JsonProperty(PropertyName = "qw", NullValueHandling = NullValueHandling.Ignore)]
            public double? QW { get; set; }

            [JsonProperty(PropertyName = "qx", NullValueHandling = NullValueHandling.Ignore)]
            public double? QX { get; set; }

            [JsonProperty(PropertyName = "qy", NullValueHandling = NullValueHandling.Ignore)]
            public double? QY { get; set; }

            [JsonProperty(PropertyName = "qz", NullValueHandling = NullValueHandling.Ignore)]
            public double? QZ { get; set; }

            [JsonProperty(PropertyName = "roll", NullValueHandling = NullValueHandling.Ignore)]
            public double? Roll { get; set; }

            [JsonProperty(PropertyName = "pitch", NullValueHandling = NullValueHandling.Ignore)]
            public double? Pitch { get; set; }

            [JsonProperty(PropertyName = "heading", NullValueHandling = NullValueHandling.Ignore)]
            public double? Heading { get; set; }

            [JsonProperty(PropertyName = "rphOrder", NullValueHandling = NullValueHandling.Ignore)]
            public string RPHOrder { get; set; }

            /// <summary>
            /// Builds an identity rotation: zero roll, pitch and heading, and the unit quaternion
            /// (w = 1, x = y = z = 0).
            /// </summary>
            public static TransformPayload CreateZeroRotation(string rPHOrder)
            {
                return new TransformPayload
                {
                    Roll = 0,
                    Pitch = 0,
                    Heading = 0,
                    QW = 1.0,
                    QX = 0,
                    QY = 0,
                    QZ = 0,
                    RPHOrder = rPHOrder
                };
            }
        }

        /// <summary>
        /// One entry of the "images" array: the inherited pose values plus an image path, a time
        /// and an optional image type.
        /// </summary>
        public class ImagePose : PoseData
        {
            private const ImageType s_DefaultImageType = ConnectImagePoseFile.ImageType.Standard;

            [JsonProperty(PropertyName = "imagePath")]
            public string FileName { get; set; }

            [JsonProperty(PropertyName = "time")]
            public double Time { get; set; }

            [JsonProperty(PropertyName = "imageType", NullValueHandling = NullValueHandling.Ignore)]
            public ImageType? ImageType { get; set; } = s_DefaultImageType;

            public ImagePose()
            {
            }

            /// <summary>
            /// Convenience overload that tags the image as Standard.
            /// </summary>
            public ImagePose(string imageFileName, double time, PoseData pose) : this(imageFileName, time,
                ConnectImagePoseFile.ImageType.Standard, pose)
            {
            }

            /// <summary>
            /// The pose values come from the PoseData base constructor; only the image-specific
            /// fields are set here.
            /// </summary>
            public ImagePose(string imageFileName, double time, ImageType? imageType, PoseData pose) : base(pose)
            {
                FileName = imageFileName;
                Time = time;
                ImageType = imageType;
            }

            /// <summary>
            /// Optimization for transforming all poses by the same matrix multiplication
            /// </summary>
            /// <param name="transformationMatrix"></param>
            /// <param name="imagePose"></param>
            /// <returns></returns>
            public static ImagePose operator *(Matrix<double> transformationMatrix, ImagePose imagePose)
            {
                // Rebuilds a plain PoseData from this pose and applies the matrix through
                // PoseData's own multiplication. Roll, Pitch, Heading and the quaternion parts are
                // read with .Value, so all of them must be non-null or this throws
                // InvalidOperationException.
                return new ImagePose(imagePose.FileName, imagePose.Time, imagePose.ImageType,
                    transformationMatrix * new PoseData(imagePose.X, imagePose.Y, imagePose.Z,
                        imagePose.Roll.Value, imagePose.Pitch.Value, imagePose.Heading.Value,
                        imagePose.QW.Value, imagePose.QX.Value, imagePose.QY.Value, imagePose.QZ.Value));
            }
        }

        /// <summary>
        /// The Description strings are written to "version" and parsed back by GetVersionNumber.
        /// WriteFile compares versions with &gt;=, so members must stay in ascending order.
        /// </summary>
        public enum FileVersion
        {
            [Description("1.0")] V1Point0,
            [Description("2.0")] V2Point0,
            [Description("3.0")] V3Point0,
            [Description("3.1")] V3Point1,
            [Description("3.2")] V3Point2
        }

        /// <summary>
        /// The Description text of the chosen member is what WriteFile writes to the "frame" key.
        /// </summary>
        public enum Frame
        {
            [Description("zebTraj")] ZebTraj,
            [Description("camera")] Camera,
            [Description("cameraCalibrated")] CameraCalibrated,
            [Description("traj")] Traj
        }

        /// <summary>
        /// Written with ToString, so the member names themselves (for example "ZYX") are the
        /// serialized "rphOrder" text.
        /// </summary>
        public enum RPHOrder
        {
            XYZ,
            XZY,
            YXZ,
            YZX,
            ZXY,
            ZYX
        }

        /// <summary>
        /// StringEnumConverter writes the member name, not the Description text; here the two are
        /// spelled the same.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ImageType
        {
            [Description("Standard")] Standard,
            [Description("StaticHiRes")] StaticHiRes,
            [Description("POILoRes")] POILoRes,
            [Description("NORMAL")] NORMAL,
            [Description("Low_LUX")] Low_LUX,
            [Description("Thermal")] Thermal,
            [Description("StaticImage")] StaticImage,
            [Description("HighResolutionImage")] HighResolutionImage,
            [Description("HighResImage")] HighResImage,
            [Description("Hi")] Hi,
            [Description("OdometryPath")] OdometryPath,
            [Description("ExtendedRange")] ExtendedRange,
            [Description("Centre")] Centre,
            [Description("PointOfInterest")] PointOfInterest,
            [Description("RGB")] RGB,
            [Description("Vehicle")] Vehicle,
            [Description("VideoFrame")] VideoFrame,
            [Description("ArUco")] ArUco,
            [Description("BF")] BF,
            [Description("Base")] Base
        }

        #endregion

        /// <summary>
        /// ToLower makes the test case-insensitive, so "scan.GS-VISION" matches. A path with no
        /// extension gives an empty string and fails. filePath must not be null.
        /// </summary>
        public static bool HasAGSVisionExtension(string filePath)
        {
            return Path.GetExtension(filePath).ToLower() == GSVisionFileExtension;
        }

        /// <summary>
        /// Valid here only means the file deserializes and has at least one image pose; the version
        /// and calibration blocks are not checked.
        /// </summary>
        public static bool IsValidGSVisionFile(string filePath)
        {
            return ReadFile(filePath, out _, out _);
        }

        [Obsolete]
        public static bool WriteV3VisionFile(string filePath, string dataSetName, string cameraDevice,
            string cameraDeviceVersion, string zebTrajectoryFilePath, PoseData initialRotation, PoseData translation,
            PoseData offsetRotation, double[] imageTimes, string[] imageFilePaths, PoseData[] imagePoses,
            out string errorMessage)
        {
            // Passes a null second rotation, which CreateTransformationOperations writes as a zero
            // rotation.
            return WriteV3VisionFile(filePath, dataSetName, cameraDevice, cameraDeviceVersion, zebTrajectoryFilePath,
                initialRotation, translation, null, offsetRotation, imageTimes, imageFilePaths, imagePoses,
                out errorMessage);
        }

        [Obsolete]
        public static bool WriteV3VisionFile(string filePath, string dataSetName, string cameraDevice,
            string cameraDeviceVersion, string zebTrajectoryFilePath, PoseData initialRotation, PoseData translation,
            PoseData secondRotation, PoseData offsetRotation, double[] imageTimes, string[] imageFilePaths,
            PoseData[] imagePoses, out string errorMessage)
        {
            // The properties object is built by CreateVersion3 and then goes through the same
            // checks and serialization as any other WriteFile call.
            return WriteFile(
                ImagePoseFileProperties.CreateVersion3(dataSetName, cameraDevice, cameraDeviceVersion,
                    zebTrajectoryFilePath, initialRotation, translation, secondRotation, offsetRotation, imageTimes,
                    imageFilePaths, imagePoses), filePath, out errorMessage);
        }

        [Obsolete]
        public static bool WriteV1or2File(string filePath, FileVersion fileVersion, string dataSetName,
            string cameraDevice, string cameraDeviceVersion, string zebTrajectoryFilePath, Frame dataFrame,
            PoseData systemCalibration, PoseData calibrationAdjustment, double[] imageTimes, string[] imageFilePaths,
            PoseData[] imagePoses, out string errorMessage)
        {
            // Only versions 1.0 and 2.0 are accepted; any other version throws ArgumentException
            // instead of returning false like the other failures.
            ImagePoseFileProperties imagePoseFileProperties;
            switch (fileVersion)
            {
                case FileVersion.V1Point0:
                    imagePoseFileProperties = ImagePoseFileProperties.CreateVersion1(dataSetName, cameraDevice,
                        cameraDeviceVersion, zebTrajectoryFilePath, dataFrame, systemCalibration, calibrationAdjustment,
                        imageTimes, imageFilePaths, imagePoses);
                    break;
                case FileVersion.V2Point0:
                    imagePoseFileProperties = ImagePoseFileProperties.CreateVersion2(dataSetName, cameraDevice,
                        cameraDeviceVersion, zebTrajectoryFilePath, dataFrame, systemCalibration, calibrationAdjustment,
                        imageTimes, imageFilePaths, imagePoses);
                    break;
                default:
                    throw new ArgumentException("Connect file must be version 1 or 2");
            }

            return WriteFile(imagePoseFileProperties, filePath, out errorMessage);
        }
        
        /// <summary>
        /// Write a Connect file
        /// </summary>
        /// <param name="imagePoseFileProperties"></param>
        /// <param name="filePath"></param>
        /// <param name="errorMessage"></param>
        /// <returns>True if successful. If not, then a user friendly message is contained in the errorMessage parameter</returns>
        public static bool WriteFile(ImagePoseFileProperties imagePoseFileProperties, string filePath, out string errorMessage)
        {
            //check all input args first

            errorMessage = "";

            // Checks run before anything is built or written, so a failed call leaves no file
            // behind. On success errorMessage stays empty.
            if (string.IsNullOrEmpty(filePath))
            {
                errorMessage = $"No Connect output file specified.";
                return false;
            }
            
            // This test depends on the enum's declaration order: 2.0 and every 3.x version reject
            // the CameraCalibrated frame, so only 1.0 may use it.
            if (imagePoseFileProperties.FileVersion >= FileVersion.V2Point0 &&
                imagePoseFileProperties.DataFrame == Frame.CameraCalibrated)
            {
                errorMessage = $"{Frame.CameraCalibrated.Description()} not supported for version {imagePoseFileProperties.FileVersion.Description()}";
                return false;
            }

            // The number of image paths sets the expected length of the time and pose arrays
            // checked next.
            if (imagePoseFileProperties.ImageFilePaths == null || imagePoseFileProperties.ImageFilePaths.Length < 1)
            {
                errorMessage = "No images to write to Connect output file.";
                return false;
            }

            int imageCount = imagePoseFileProperties.ImageFilePaths.Length;
            
            if (imagePoseFileProperties.ImageTimes == null || imagePoseFileProperties.ImageTimes.Length != imageCount ||
                imagePoseFileProperties.ImagePoses == null || imagePoseFileProperties.ImagePoses.Length != imageCount)
            {
                errorMessage = "Invalid data array size when trying to write Connect output file.";
                return false;
            }

            //then create the various sub classes for the metadata

            DataSource dataSource = new DataSource
            {
                Device = imagePoseFileProperties.CameraDevice,
                DeviceVersion = imagePoseFileProperties.CameraDeviceVersion,
                ScannerType = null, //default to null
                ZebTrajectoryFileName = Path.GetFileName(imagePoseFileProperties.ZebTrajectoryFilePath),
                CloudFileName = ""
            };

            // All image paths must have a shared parent folder; an empty result fails the write.
            string imageBasePath = FileUtilities.CommonParentFolder(imagePoseFileProperties.ImageFilePaths);

            if (string.IsNullOrEmpty(imageBasePath))
            {
                errorMessage = "Invalid image file paths.";
                return false;
            }

            // Each stored image path is relative to that base folder. The base is given with a
            // trailing separator so it is treated as a folder.
            string[] imageFilePathsRelativeToBase = imagePoseFileProperties.ImageFilePaths
                .Select(x => x.UniversalRelativePathFrom(imageBasePath + Path.DirectorySeparatorChar)).ToArray();

            // The base folder itself is then stored relative to the output file rather than as an
            // absolute path.
            imageBasePath = imageBasePath.UniversalRelativePathFrom(filePath);

            // Factory called once per image with its relative path and its index, which selects
            // the matching time and pose.
            System.Func<string, int, ImagePose> imagePoseCreation;
            SystemInformation systemInformation = new SystemInformation
            {
                Frame = imagePoseFileProperties.DataFrame.Description()
            };
            // Each version stores calibration differently: 1.0 uses "leverArm" and "calibration",
            // 2.0 uses "systemCalibration" and "calibrationAdjustment", and every 3.x version uses
            // "transformOperations". Versions up to 3.0 pass a null image type so the key is left
            // out, while 3.1 and later write one.
            switch (imagePoseFileProperties.FileVersion)
            {
                case FileVersion.V1Point0:
                    // The property names do not line up: SystemCalibration goes to LeverArms and
                    // CalibrationAdjustment to Calibration. ValidateCalibrationMetaData and
                    // GetRPHOffsets read these same keys back for version 1.0.
                    systemInformation.LeverArms = imagePoseFileProperties.SystemCalibration;
                    systemInformation.Calibration = imagePoseFileProperties.CalibrationAdjustment;
                    imagePoseCreation = (x, i) => new ImagePose(x, imagePoseFileProperties.ImageTimes[i], null,
                        imagePoseFileProperties.ImagePoses[i]);
                    break;
                
                case FileVersion.V2Point0:
                    systemInformation.SystemCalibration = imagePoseFileProperties.SystemCalibration;
                    systemInformation.CalibrationAdjustment = imagePoseFileProperties.CalibrationAdjustment;
                    imagePoseCreation = (x, i) => new ImagePose(x, imagePoseFileProperties.ImageTimes[i], null,
                        imagePoseFileProperties.ImagePoses[i]);
                    break;
                
                case FileVersion.V3Point0:
                    SetVersion3Transforms(systemInformation, imagePoseFileProperties);
                    imagePoseCreation = (x, i) => new ImagePose(x, imagePoseFileProperties.ImageTimes[i], null,
                        imagePoseFileProperties.ImagePoses[i]);
                    break;

                case FileVersion.V3Point1:
                    SetVersion3Transforms(systemInformation, imagePoseFileProperties);
                    imagePoseCreation = PoseCreationForVersion3Point1Plus(imagePoseFileProperties);
                    break;

                case FileVersion.V3Point2:
                    SetVersion3Transforms(systemInformation, imagePoseFileProperties);
                    imagePoseCreation = PoseCreationForVersion3Point1Plus(imagePoseFileProperties);
                    // Only version 3.2 writes a scanner type; in other versions it stays null and
                    // the key is left out.
                    dataSource.ScannerType = imagePoseFileProperties.ScannerTypeForMetadata;
                    break;

                // Only reached by a value outside the declared enum members, for example an
                // out-of-range cast.
                default:
                    errorMessage = "Unrecognised file version for gs-vision file.";
                    return false;
            }

            //and stick it all together
            FileInformation fileInformation = new FileInformation
            {
                ImageBasePath = imageBasePath
            };

            // The description uses the frame's member name, not its Description text. For example,
            // ZebTraj gives "ZebTraj_coordinate_frame_camera_positions". A null data set name is
            // written as "".
            ImagePoseFileMetadata metadata = new ImagePoseFileMetadata
            {
                Name = imagePoseFileProperties.DataSetName ?? "",
                Version = imagePoseFileProperties.FileVersion.Description(),
                Description = $"{imagePoseFileProperties.DataFrame}_coordinate_frame_camera_positions",
                CreatedTime = (int) DateTime.Now.ToUnixSeconds(),
                Source = dataSource,
                FileInfo = fileInformation,
                SystemInfo = systemInformation
            };

            // The Select overload with an index passes each path's position, so output images keep
            // the order of ImageFilePaths.
            List<ImagePose> imagePoses = imageFilePathsRelativeToBase.Select(imagePoseCreation).ToList();

            ImagePoseFileContents fileContent = new ImagePoseFileContents
            {
                MetaData = metadata,
                ImagePoseData = imagePoses
            };

            // Only file creation and serialization are caught. An existing file at filePath is
            // overwritten by File.CreateText.
            try
            {
                using (StreamWriter sw = File.CreateText(filePath))
                {
                    JsonSerializer jsonSerializer = new JsonSerializer
                    {
                        Formatting = Formatting.Indented
                    };
                    jsonSerializer.Serialize(sw, fileContent);
                }
            }
            catch (Exception e)
            {
                errorMessage = $"Error attempting to write Connect output file: {e.Message}";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every 3.x version shares the same transform list, built from the properties' rotation
        /// order and its four optional poses.
        /// </summary>
        private static void SetVersion3Transforms(SystemInformation systemInfo,
            ImagePoseFileProperties imagePoseFileProperties)
        {
            systemInfo.TransformOperations = CreateTransformationOperations(imagePoseFileProperties.RphOrder,
                imagePoseFileProperties.InitialRotation, imagePoseFileProperties.Translation,
                imagePoseFileProperties.SecondRotation, imagePoseFileProperties.OffsetRotation);
        }

        /// <summary>
        /// ImageTypes is not length-checked by WriteFile. When it is given, it must have an entry
        /// for every image index. When it is null, every image is tagged Standard.
        /// </summary>
        private static Func<string, int, ImagePose> PoseCreationForVersion3Point1Plus(
            ImagePoseFileProperties imagePoseFileProperties)
        {
            Func<string, int, ImagePose> imagePoseCreation;

            if (imagePoseFileProperties.ImageTypes == null)
                imagePoseCreation = (x, i) => new ImagePose(x, imagePoseFileProperties.ImageTimes[i],
                    imagePoseFileProperties.ImagePoses[i]);
            else
                imagePoseCreation = (x, i) => new ImagePose(x, imagePoseFileProperties.ImageTimes[i],
                    imagePoseFileProperties.ImageTypes[i],
                    imagePoseFileProperties.ImagePoses[i]);

            return imagePoseCreation;
        }

        /// <summary>
        /// A null rotation becomes an identity payload. Otherwise both the quaternion and the
        /// roll/pitch/heading angles are copied, so readers can use either form.
        /// </summary>
        private static TransformOperation PoseRotationToTransform(PoseData poseRotation, RPHOrder rphOrder)
        {
            TransformOperation transformOperation = new TransformOperation {Operation = RotationOperationID};

            if (poseRotation == null)
            {
                transformOperation.Payload = TransformPayload.CreateZeroRotation(rphOrder.ToString());
            }
            else
            {
                transformOperation.Payload = new TransformPayload
                {
                    QW = poseRotation.QW,
                    QX = poseRotation.QX,
                    QY = poseRotation.QY,
                    QZ = poseRotation.QZ,
                    Roll = poseRotation.Roll,
                    Pitch = poseRotation.Pitch,
                    Heading = poseRotation.Heading,
                    RPHOrder = rphOrder.ToString()
                };
            }

            return transformOperation;
        }

        /// <summary>
        /// Always returns four operations in a fixed order: rotation, translate, rotation,
        /// rotation. The second and offset rotations are also tagged "rotation", not
        /// "offsetRotation". GetRPHOffsets depends on this: with no offsetRotation entry and
        /// exactly three rotation entries, it takes the angles from the last operation, which is
        /// the offset rotation.
        /// </summary>
        private static List<TransformOperation> CreateTransformationOperations(RPHOrder rphOrder,
            PoseData initialRotation, PoseData translation, PoseData secondRotation, PoseData offsetRotation)
        {
            List<TransformOperation> transformations = new List<TransformOperation>
            {
                PoseRotationToTransform(initialRotation, rphOrder)
            };

            TransformOperation transformTranslation = new TransformOperation
            {
                Operation = TranslateOperationID,
                Payload = new TransformPayload()
            };
            // A missing translation is written as an explicit zero offset, so the translate
            // payload always has x, y and z.
            if (translation != null)
            {
                transformTranslation.Payload.X = translation.X;
                transformTranslation.Payload.Y = translation.Y;
                transformTranslation.Payload.Z = translation.Z;
            }
            else
            {
                transformTranslation.Payload.X = 0;
                transformTranslation.Payload.Y = 0;
                transformTranslation.Payload.Z = 0;
            }

            transformations.Add(transformTranslation);

            transformations.Add(PoseRotationToTransform(secondRotation, rphOrder));
            transformations.Add(PoseRotationToTransform(offsetRotation, rphOrder));
            return transformations;
        }

        /// <summary>
        /// JsonFileIO reports problems through errorMessage, so any non-empty message counts as
        /// failure, whatever it returns.
        /// </summary>
        public static bool ReadFile(string filePath, out ImagePoseFileContents fileContents, out string errorMessage)
        {
            fileContents = JsonFileIO<ImagePoseFileContents>.ReadFromFile(filePath, "image pose", out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            if (fileContents == null)
            {
                errorMessage = "Could not extract data from the image pose file.";
                return false;
            }

            // An absent images key leaves ImagePoseData null and is treated as having no poses.
            if (fileContents.ImagePoseData == null || fileContents.ImagePoseData.Count == 0)
            {
                errorMessage = "There are no image poses in the image pose file.";
                return false;
            }

            return true;
        }
        
        public static bool GetVersionNumber(ImagePoseFileMetadata metadata,
            out FileVersion version, out string errorMessage)
        {
            // version holds 1.0 unless parsing succeeds, so callers must check the return value
            // before trusting it.
            version = FileVersion.V1Point0;
            if (metadata == null)
            {
                errorMessage = "No metadata found in the vision file.";
                return false;
            }

            // Matches the "version" string against the FileVersion Description attributes. For
            // example, "3.1" gives V3Point1, while an unlisted string such as "4.0" fails.
            if (!metadata.Version.EnumValueFromDescription(ref version))
            {
                errorMessage = $"Could not recognise the vision file version: {metadata.Version}";
                return false;
            }

            errorMessage = "";
            return true;
        }

        public static bool ValidateCalibrationMetaData(ImagePoseFileMetadata metadata, FileVersion version,
            out string errorMessage)
        {
            // The null-conditional also handles a null metadata object, so both cases fail with
            // the same message.
            if (metadata?.SystemInfo == null)
            {
                errorMessage = "No calibration information found in the vision file.";
                return false;
            }

            // Each version needs the keys WriteFile writes for it. For 3.x the list needs at least
            // three operations, and the first "rotation" and first "translate" entries must have
            // payloads. An offset rotation is not required.
            switch (version)
            {
                case FileVersion.V1Point0:
                {
                    if (metadata.SystemInfo.Calibration == null)
                    {
                        errorMessage = "'calibration' could not be found in the vision file.";
                        return false;
                    }

                    if (metadata.SystemInfo.LeverArms == null)
                    {
                        errorMessage = "'leverArm' could not be found in the vision file.";
                        return false;
                    }

                    break;
                }
                case FileVersion.V2Point0:
                {
                    if ((metadata.SystemInfo.CalibrationAdjustment == null))
                    {
                        errorMessage = "'calibrationAdjustment' could not be found in the vision file.";
                        return false;
                    }

                    if ((metadata.SystemInfo.SystemCalibration == null))
                    {
                        errorMessage = "'systemCalibration' could not be found in the vision file.";
                        return false;
                    }

                    break;
                }
                case FileVersion.V3Point0:
                case FileVersion.V3Point1:
                case FileVersion.V3Point2:
                {
                    if (metadata.SystemInfo.TransformOperations != null &&
                        metadata.SystemInfo.TransformOperations.Count >= 3 &&
                        metadata.SystemInfo.TransformOperations.Any(x => x.Operation == RotationOperationID) &&
                        metadata.SystemInfo.TransformOperations.First(x => x.Operation == RotationOperationID)
                            .Payload != null &&
                        metadata.SystemInfo.TransformOperations.Any(x => x.Operation == TranslateOperationID) &&
                        metadata.SystemInfo.TransformOperations.First(x => x.Operation == TranslateOperationID)
                            .Payload != null)
                    {
                        break;
                    }

                    errorMessage = "All calibration information not present in the vision file.";
                    return false;
                }
                default:
                    errorMessage = "Calibration file version number not recognised.";
                    return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// The three angles stay zero unless the method returns true. Version parsing and
        /// calibration validation run first, so the per-version cases can read the SystemInfo
        /// members they need without null checks.
        /// </summary>
        public static bool GetRPHOffsets(ImagePoseFileMetadata metadata, out double roll, out double pitch,
            out double heading, out string errorMessage)
        {
            roll = 0;
            pitch = 0;
            heading = 0;

            if (!GetVersionNumber(metadata, out FileVersion fileVersion,
                    out errorMessage))
                return false;

            if (!ValidateCalibrationMetaData(metadata, fileVersion, out errorMessage))
                return false;

            double? r = null;
            double? p = null;
            double? h = null;
            switch (fileVersion)
            {
                case FileVersion.V1Point0:
                {
                    r = metadata.SystemInfo.Calibration.Roll;
                    p = metadata.SystemInfo.Calibration.Pitch;
                    h = metadata.SystemInfo.Calibration.Heading;
                    break;
                }
                case FileVersion.V2Point0:
                {
                    r = metadata.SystemInfo.SystemCalibration.Roll;
                    p = metadata.SystemInfo.SystemCalibration.Pitch;
                    h = metadata.SystemInfo.SystemCalibration.Heading;
                    break;
                }
                case FileVersion.V3Point0:
                case FileVersion.V3Point1:
                case FileVersion.V3Point2:
                {
                    // For 3.x files, the last explicit "offsetRotation" entry wins. A missing
                    // payload on that entry counts as a zero offset.
                    IEnumerable<TransformOperation> offsetFile =
                        metadata.SystemInfo.TransformOperations?.Where(x => x.Operation == OffsetRotationOperationID);
                    if (!offsetFile.IsNullOrEmpty())
                    {
                        TransformPayload transformPayload = offsetFile.Last().Payload;
                        if (transformPayload == null)
                        {
                            r = 0;
                            p = 0;
                            h = 0;
                        }
                        else
                        {
                            r = transformPayload.Roll;
                            p = transformPayload.Pitch;
                            h = transformPayload.Heading;
                        }
                    }
                    else
                    {
                        // Without an offsetRotation entry, exactly three "rotation" entries means
                        // the last operation in the list carries the offset; this is the layout
                        // CreateTransformationOperations writes. Any other count of rotation
                        // entries gives zero angles.
                        IEnumerable<TransformOperation> rotationFile =
                            metadata.SystemInfo.TransformOperations?.Where(x => x.Operation == RotationOperationID);
                        if (!rotationFile.IsNullOrEmpty())
                        {
                            if (rotationFile.Count() == 3)
                            {
                                // If the last operation has no payload, the angles stay null and
                                // the method returns false below.
                                if (metadata.SystemInfo.TransformOperations?.Last() is TransformOperation offset &&
                                    offset.Payload != null)
                                {
                                    r = offset.Payload.Roll;
                                    p = offset.Payload.Pitch;
                                    h = offset.Payload.Heading;
                                }
                            }
                            else
                            {
                                r = 0;
                                p = 0;
                                h = 0;
                            }
                        }
                    }

                    break;
                }
                default:
                    errorMessage = "Calibration file version number not recognised.";
                    return false;
            }

            // A payload missing any angle, for example one with only quaternion values, fails
            // here, and errorMessage is left empty from the earlier validation.
            if (r == null || p == null || h == null)
                return false;

            roll = r.Value;
            pitch = p.Value;
            heading = h.Value;
            return true;
        }
    }
}
