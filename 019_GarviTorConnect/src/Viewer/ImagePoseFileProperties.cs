/*
 * Holds the values needed to write an image pose file. Instances come only from version-specific
 * static factories, because every property except the scanner type has a private setter. The
 * version 1 and 2 factories take a caller-chosen frame plus system calibration and calibration
 * adjustment. The version 3 family fixes the frame to Camera and takes initial rotation,
 * translation, optional second rotation and offset rotation instead, and its later factories add
 * per-image types and a scanner type. Every factory sets the RPH order to ZYX and stores the given
 * arrays and poses without copying or checking them.
 */
using GarviTor.Spatial.DataStructures;

namespace GarviTor.Connect.Viewer
{
    /// <summary>
    /// Contains information about image pose file required to construct it.
    /// </summary>
    public class ImagePoseFileProperties
    {
        /// <summary>
        /// This is fixed by whichever factory is called, and callers cannot pass it.
        /// </summary>
        public ConnectImagePoseFile.FileVersion FileVersion { get; private set; }
        public string DataSetName { get; private set; }
        public string CameraDevice { get; private set; }
        public string CameraDeviceVersion { get; private set; }
        public string ZebTrajectoryFilePath { get; private set; }
        /// <summary>
        /// Defaults to Camera; the version 3 factories always keep Camera, while versions 1 and 2
        /// take the frame from the caller.
        /// </summary>
        public ConnectImagePoseFile.Frame DataFrame { get; private set; } = ConnectImagePoseFile.Frame.Camera;
        /// <summary>
        /// Every factory also assigns ZYX explicitly, so no instance built here ends up with
        /// another order.
        /// </summary>
        public ConnectImagePoseFile.RPHOrder RphOrder { get; private set; } = ConnectImagePoseFile.RPHOrder.ZYX;


        /// <summary>
        /// Filled only by the version 1 and 2 factories, and null for every version 3 instance.
        /// </summary>
        public PoseData SystemCalibration { get; private set; }
        /// <summary>
        /// Follows the same rule as SystemCalibration: set for version 1 and 2 only.
        /// </summary>
        public PoseData CalibrationAdjustment { get; private set; }
        /// <summary>
        /// InitialRotation and Translation are filled only by the version 3 factories and stay null
        /// for versions 1 and 2.
        /// </summary>
        public PoseData InitialRotation { get; private set; }
        public PoseData Translation { get; private set; }
        /// <summary>
        /// Applied after initial rotation and translation (so before optional offset and after initial rotation)
        /// </summary>
        public PoseData SecondRotation { get; private set; }
        /// <summary>
        /// Applied after initial rotation and translation.
        /// </summary>
        public PoseData OffsetRotation { get; private set; }

        /// <summary>
        /// These per-image arrays are the same references the caller passed, so later changes to
        /// those arrays show through, and nothing here compares their lengths.
        /// </summary>
        public double[] ImageTimes { get; private set; }
        /// <summary>
        /// Set only by the 3.1 and 3.2 factories; it is null otherwise, and null in 3.1 when the
        /// optional argument is omitted.
        /// </summary>
        public ConnectImagePoseFile.ImageType[] ImageTypes { get; private set; }
        public string[] ImageFilePaths { get; private set; }
        public PoseData[] ImagePoses { get; private set; }

        /// <summary>
        /// This is the one property with a public setter, so it can change after construction; only
        /// CreateVersion3Pt2 assigns it, and all other factories leave it at Orbis.
        /// </summary>
        public PoseFileScannerType ScannerTypeForMetadata { get; set; } = PoseFileScannerType.Orbis; //Previous default value.
        /// <summary>
        /// Create a version 1 image pose file. Deprecated.
        /// </summary>
        public static ImagePoseFileProperties CreateVersion1(string dataSetName, 
                                                string cameraDevice,
                                                string cameraDeviceVersion,
                                                string zebTrajectoryFilePath,
                                                ConnectImagePoseFile.Frame dataFrame,
                                                PoseData systemCalibration,
                                                PoseData calibrationAdjustment,
                                                double[] imageTimes,
                                                string[] imageFilePaths,
                                               PoseData[] imagePoses)
        {
            // Version 1 fills the same fields as version 2; only FileVersion differs between the
            // two factories.
            return new ImagePoseFileProperties()
            {
                FileVersion = ConnectImagePoseFile.FileVersion.V1Point0,
                DataSetName = dataSetName,
                CameraDevice = cameraDevice,
                CameraDeviceVersion = cameraDeviceVersion,
                ZebTrajectoryFilePath = zebTrajectoryFilePath,
                DataFrame = dataFrame,
                SystemCalibration = systemCalibration,
                CalibrationAdjustment = calibrationAdjustment,
                RphOrder = ConnectImagePoseFile.RPHOrder.ZYX,
                ImageTimes = imageTimes,
                ImageFilePaths = imageFilePaths,
                ImagePoses = imagePoses
            };
        }

        /// <summary>
        /// Version 2 factory with the same parameters and field set as version 1, tagged V2Point0.
        /// Image types stay null and the scanner type stays at its default.
        /// </summary>
        public static ImagePoseFileProperties CreateVersion2(string dataSetName,
                                                string cameraDevice,
                                                string cameraDeviceVersion,
                                                string zebTrajectoryFilePath,
                                                ConnectImagePoseFile.Frame dataFrame,
                                                PoseData systemCalibration,
                                                PoseData calibrationAdjustment,
                                                double[] imageTimes,
                                                string[] imageFilePaths,
                                               PoseData[] imagePoses)
        {
            return new ImagePoseFileProperties()
            {
                FileVersion = ConnectImagePoseFile.FileVersion.V2Point0,
                DataSetName = dataSetName,
                CameraDevice = cameraDevice,
                CameraDeviceVersion = cameraDeviceVersion,
                ZebTrajectoryFilePath = zebTrajectoryFilePath,
                DataFrame = dataFrame,
                SystemCalibration = systemCalibration,
                CalibrationAdjustment = calibrationAdjustment,
                RphOrder = ConnectImagePoseFile.RPHOrder.ZYX,
                ImageTimes = imageTimes,
                ImageFilePaths = imageFilePaths,
                ImagePoses = imagePoses
            };
        }

        /// <summary>
        /// A shorter version 3.0 overload for files without a second rotation; it forwards null for
        /// SecondRotation to the full overload.
        /// </summary>
        public static ImagePoseFileProperties CreateVersion3(string dataSetName,
                                        string cameraDevice,
                                        string cameraDeviceVersion,
                                        string zebTrajectoryFilePath,
                                        PoseData initialRotation,
                                        PoseData translation,
                                        PoseData offsetRotation,
                                        double[] imageTimes,
                                        string[] imageFilePaths,
                                        PoseData[] imagePoses)
        {
            // The argument order matches the full overload, with null in the second-rotation slot
            // between translation and offsetRotation.
            return CreateVersion3(dataSetName, cameraDevice, cameraDeviceVersion, zebTrajectoryFilePath, initialRotation, translation, null,
                                  offsetRotation, imageTimes, imageFilePaths, imagePoses);
        }

        /// <summary>
        /// Full version 3.0 factory: the frame is forced to Camera whatever the data, and
        /// SystemCalibration, CalibrationAdjustment and ImageTypes stay null.
        /// </summary>
        public static ImagePoseFileProperties CreateVersion3(string dataSetName,
                                        string cameraDevice,
                                        string cameraDeviceVersion,
                                        string zebTrajectoryFilePath,
                                        PoseData initialRotation,
                                        PoseData translation,
                                        PoseData SecondRotation,
                                        PoseData offsetRotation,
                                        double[] imageTimes,
                                        string[] imageFilePaths,
                                       PoseData[] imagePoses)
        {
            return new ImagePoseFileProperties()
            {
                FileVersion = ConnectImagePoseFile.FileVersion.V3Point0,
                DataSetName = dataSetName,
                CameraDevice = cameraDevice,
                CameraDeviceVersion = cameraDeviceVersion,
                ZebTrajectoryFilePath = zebTrajectoryFilePath,
                DataFrame = ConnectImagePoseFile.Frame.Camera,
                InitialRotation = initialRotation,
                RphOrder = ConnectImagePoseFile.RPHOrder.ZYX,
                Translation = translation,
                SecondRotation = SecondRotation,
                OffsetRotation = offsetRotation,
                ImageTimes = imageTimes,
                ImageFilePaths = imageFilePaths,
                ImagePoses = imagePoses
            };
        }

        /// <summary>
        /// Version 3.1 overload without a second rotation; ImageTypes is optional, passes straight
        /// through, and is null when omitted.
        /// </summary>
        public static ImagePoseFileProperties CreateVersion3Pt1(string dataSetName,
                                    string cameraDevice,
                                    string cameraDeviceVersion,
                                    string zebTrajectoryFilePath,
                                    PoseData initialRotation,
                                    PoseData translation,
                                    PoseData offsetRotation,
                                    double[] imageTimes,
                                    string[] imageFilePaths,
                                    PoseData[] imagePoses,
                                    ConnectImagePoseFile.ImageType[] ImageTypes = null)
        {
            // Forwards to the full 3.1 overload with null in the secondRotation slot.
            return CreateVersion3Pt1(dataSetName, cameraDevice, cameraDeviceVersion, zebTrajectoryFilePath, initialRotation, translation, null,
                                      offsetRotation, imageTimes, imageFilePaths, imagePoses,ImageTypes);
        }

        /// <summary>
        /// Full version 3.1 factory, with the same fields as 3.0 plus ImageTypes and the version
        /// tagged V3Point1.
        /// </summary>
        public static ImagePoseFileProperties CreateVersion3Pt1(string dataSetName,
                                                    string cameraDevice,
                                                    string cameraDeviceVersion,
                                                    string zebTrajectoryFilePath,
                                                    PoseData initialRotation,
                                                    PoseData translation,
                                                    PoseData secondRotation,
                                                    PoseData offsetRotation,
                                                    double[] imageTimes,
                                                    string[] imageFilePaths,
                                                    PoseData[] imagePoses,
                                                    ConnectImagePoseFile.ImageType[] ImageTypes = null)
        {
            return new ImagePoseFileProperties()
            {
                FileVersion = ConnectImagePoseFile.FileVersion.V3Point1,
                DataSetName = dataSetName,
                CameraDevice = cameraDevice,
                CameraDeviceVersion = cameraDeviceVersion,
                ZebTrajectoryFilePath = zebTrajectoryFilePath,
                DataFrame = ConnectImagePoseFile.Frame.Camera,
                InitialRotation = initialRotation,
                RphOrder = ConnectImagePoseFile.RPHOrder.ZYX,
                Translation = translation,
                SecondRotation = secondRotation,
                OffsetRotation = offsetRotation,
                ImageTimes = imageTimes,
                ImageFilePaths = imageFilePaths,
                ImagePoses = imagePoses,
                ImageTypes = ImageTypes
            };
        }

        /// <summary>
        /// Unlike 3.1, this version 3.2 factory gives ImageTypes no default and has no shorter
        /// overload without secondRotation, though null can still be passed for either. The scanner
        /// type defaults to Orbis when it is not given.
        /// </summary>
        public static ImagePoseFileProperties CreateVersion3Pt2(string dataSetName,
                                string cameraDevice,
                                string cameraDeviceVersion,
                                string zebTrajectoryFilePath,
                                PoseData initialRotation,
                                PoseData translation,
                                PoseData secondRotation,
                                PoseData offsetRotation,
                                double[] imageTimes,
                                string[] imageFilePaths,
                                PoseData[] imagePoses,
                                ConnectImagePoseFile.ImageType[] ImageTypes,
                                PoseFileScannerType poseFileScannerType = PoseFileScannerType.Orbis)
        {
            // Uses the same field set as 3.1 plus the scanner type; for example, passing
            // PoseFileScannerType.Orbis or omitting it gives an identical object.
            return new ImagePoseFileProperties()
            {
                FileVersion = ConnectImagePoseFile.FileVersion.V3Point2,
                DataSetName = dataSetName,
                CameraDevice = cameraDevice,
                CameraDeviceVersion = cameraDeviceVersion,
                ZebTrajectoryFilePath = zebTrajectoryFilePath,
                DataFrame = ConnectImagePoseFile.Frame.Camera,
                InitialRotation = initialRotation,
                RphOrder = ConnectImagePoseFile.RPHOrder.ZYX,
                Translation = translation,
                SecondRotation = secondRotation,
                OffsetRotation = offsetRotation,
                ImageTimes = imageTimes,
                ImageFilePaths = imageFilePaths,
                ImagePoses = imagePoses,
                ImageTypes = ImageTypes,
                ScannerTypeForMetadata = poseFileScannerType

            };
        }


    }
}
