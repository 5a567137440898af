/*
 * Turns trajectory points sampled at image times into camera poses, then writes them as a
 * gs-vision file plus optional Orbit and TerraPhoto files. CreatePoses runs the whole sequence:
 * check inputs, create output folders, read the calibration, pick the images that have trajectory
 * points, compute poses and write files. Each step returns false with an error message, which ends
 * the run. Earlier steps fill fields that later steps read: calibration, camera device strings,
 * the filtered image list, poses and times. The private methods therefore depend on being called
 * in that order.
 */
using GarviTor.Connect;
using GarviTor.Connect.Viewer;
using GarviTor.General;
using GarviTor.Maths.Quaternions;
using GarviTor.OrbitUtilities;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LeverArms;
using GarviTor.TerraUtilities;
using GarviTor.Types;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using GarviTor.Vision;
using GarviTor.Vision.Calibration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;

namespace GarviTor.PoseFileProcessing
{
    public class PoseFileCreator
    {
        private readonly ImagePoseFileCreatorSettings m_ImagePoseFileCreatorSettings;
        private readonly List<ImagePathAndTime> m_ImagePathsAndTimes;
        private readonly Action<string> m_ProgressUpdate;

        /// <summary>
        /// Each key indexes into the time-sorted image list. Poses are built from the values in
        /// enumeration order and image paths from the keys in that same order, so the two line up
        /// by position.
        /// </summary>
        private readonly Dictionary<int, RevoTrajectoryRPHPoint> m_IndexedTrajectoryPointsAtImages;

        private PoseData m_CameraCalibrationInfo;
        private string m_CameraDevice = "";
        private string m_CameraDeviceVersion = "";
        private List<ImagePathAndTime> m_ImageFilePathsAndTimesOnTrajectory;
        private PoseData[] m_CameraPosesAtImages;
        private double[] m_ImageTimes;

        public PoseFileCreator(ImagePoseFileCreatorSettings imagePoseFileCreatorSettings, List<ImagePathAndTime> imagePathsAndTimes,
            Dictionary<int, RevoTrajectoryRPHPoint> indexedTrajectoryPointsAtImages, Action<string> progressUpdate)
        {
            m_IndexedTrajectoryPointsAtImages = indexedTrajectoryPointsAtImages;
            m_ImagePoseFileCreatorSettings = imagePoseFileCreatorSettings;
            if (imagePathsAndTimes != null)
            {
                // Sorting by Time is what lets the dictionary keys act as indexes into this list.
                // A null input leaves the field null, and CreatePoses rejects that case.
                m_ImagePathsAndTimes = imagePathsAndTimes.OrderBy(x => x.Time).ToList();
            }
            m_ProgressUpdate = progressUpdate;
        }

        public bool CreatePoses(out string errorMessage)
        {
            // This check runs before any file system work, so nothing is created when there are no
            // images.
            if (m_ImagePathsAndTimes == null || m_ImagePathsAndTimes.Count == 0)
            {
                errorMessage = "No image paths/times available to write to the .gs-vision file.";
                return false;
            }

            // Validate files and folders

            if (!ValidateInputFiles(out errorMessage))
            {
                return false;
            }

            // Output folders are created before any calculation, so a bad output path fails early.
            // Orbit and TerraPhoto folders are only created when their paths are set.
            if (!FolderUtilities.CreateFolderForFile(m_ImagePoseFileCreatorSettings.GSVisionFileOut, "gs-vision", out errorMessage))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(m_ImagePoseFileCreatorSettings.OrbitFileOut)
                && !FolderUtilities.CreateFolderForFile(m_ImagePoseFileCreatorSettings.OrbitFileOut, "Orbit", out errorMessage))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(m_ImagePoseFileCreatorSettings.TerraFileOut) 
                && !FolderUtilities.CreateFolderForFile(m_ImagePoseFileCreatorSettings.TerraFileOut, "TerraPhoto", out errorMessage))
            {
                return false;
            }

            // Calculate camera poses

            m_ProgressUpdate?.Invoke("Starting image pose file processing...");

            // This check runs after the folders are created, so a run with no trajectory points
            // can still leave new empty folders behind.
            if (m_IndexedTrajectoryPointsAtImages.IsNullOrEmpty())
            {
                errorMessage = "No images to include in the pose file.";
                return false;
            }

            if (!GetCameraCalibrationInformation(out errorMessage))
            {
                return false;
            }

            // Must run before CalculateCameraPoses and the writers, because they need the filtered
            // list to line up with the poses.
            ExtractImageFilePathsOnTrajectory();

            // CameraRollAngle becomes the design roll, pitch is fixed at 0, and
            // PanoCentreAngleOffset becomes the design heading. The pose and time arrays go
            // straight into the fields that WriteOutputFiles reads.
            if (!CalculateCameraPoses(m_IndexedTrajectoryPointsAtImages.Select(x => x.Value).ToArray(), m_CameraCalibrationInfo, m_ImagePoseFileCreatorSettings.CameraRollAngle, 0, m_ImagePoseFileCreatorSettings.PanoCentreAngleOffset,
                out m_CameraPosesAtImages, out m_ImageTimes, out errorMessage))
            {
                return false;
            }

            // Create output files

            if (!WriteOutputFiles(out errorMessage))
            {
                return false;
            }

            m_ProgressUpdate?.Invoke($"Image pose file processing complete: {m_IndexedTrajectoryPointsAtImages.Count()} images written.");

            return true;
        }

        private bool ValidateInputFiles(out string errorMessage)
        {
            if (!FileUtilities.ValidateFileForReading(m_ImagePoseFileCreatorSettings.CameraCalibrationFileIn, "camera calibration", out errorMessage))
            {
                return false;
            }
            return true;
        }

        private bool GetCameraCalibrationInformation(out string errorMessage)
        {
            // A null result means the reader failed. Its errorMessage is passed back unchanged.
            CameraCalibrationFile cameraCalibration = General.JsonUtilities.JsonFileIO<CameraCalibrationFile>.ReadFromFile
                (m_ImagePoseFileCreatorSettings.CameraCalibrationFileIn, "camera calibration", out errorMessage);
            if (cameraCalibration == null)
            {
                return false;
            }

            // SystemCalibration supplies the camera lever arm (X, Y, Z) and its Roll, Pitch and
            // Heading, which are used by both the pose calculation and the gs-vision header.
            m_CameraCalibrationInfo = cameraCalibration.SystemCalibration;
            m_CameraDevice = cameraCalibration.MetaData.Hardware.CameraType;
            m_CameraDeviceVersion = cameraCalibration.MetaData.Hardware.CameraVersion;
            
            return true;
        }

        private void ExtractImageFilePathsOnTrajectory()
        {
            m_ImageFilePathsAndTimesOnTrajectory = m_ImagePathsAndTimes;
            // With 10 images and 7 trajectory points keyed 0, 2, 3 and so on, only the images at
            // those keys are kept, in dictionary order. When there are at least as many points as
            // images, the full sorted list is used as it is.
            if (m_IndexedTrajectoryPointsAtImages.Count < m_ImagePathsAndTimes.Count)
            {
                m_ImageFilePathsAndTimesOnTrajectory = m_IndexedTrajectoryPointsAtImages.Select(x => m_ImagePathsAndTimes[x.Key]).ToList();
            }
        }

        /// <summary>
        /// Same as the full overload with design roll, pitch and heading all set to 0.
        /// </summary>
        public static bool CalculateCameraPoses(RevoTrajectoryRPHPoint[] trajectoryPointsAtImages, PoseData cameraCalibrationInfo,
            out PoseData[] cameraPosesAtImages, out double[] imageTimes, out string errorMessage)
        {
            return CalculateCameraPoses(trajectoryPointsAtImages, cameraCalibrationInfo, 0, 0, 0,
                out cameraPosesAtImages, out imageTimes, out errorMessage);
        }

        /// <summary>
        /// For each point, the calibration lever arm is rotated by the trajectory orientation and
        /// applied to the trajectory position. The orientation is the trajectory quaternion times
        /// design times calibration, converted back to roll, pitch and heading. The output arrays
        /// match the input length; if a lever arm fails, the method returns false with the arrays
        /// only partly filled.
        /// </summary>
        public static bool CalculateCameraPoses(RevoTrajectoryRPHPoint[] trajectoryPointsAtImages, PoseData cameraCalibrationInfo,
            double cameraDesignRollAngle, double cameraDesignPitchAngle, double cameraDesignHeadingAngle,
            out PoseData[] cameraPosesAtImages, out double[] imageTimes, out string errorMessage)
        {
            cameraPosesAtImages = new PoseData[trajectoryPointsAtImages.Length];
            imageTimes = new double[trajectoryPointsAtImages.Length];

            GeoXYZDataPoint leverArmOffsetInCamera = new GeoXYZDataPoint(cameraCalibrationInfo.X, cameraCalibrationInfo.Y, cameraCalibrationInfo.Z);

            QuaternionConversions.QuaternionFromRPH(cameraDesignRollAngle, cameraDesignPitchAngle, cameraDesignHeadingAngle, out Quaternion designCameraOrientationQuaternion);
            // Calls .Value on Roll, Pitch and Heading, so all three calibration angles must be set
            // or this line throws.
            QuaternionConversions.QuaternionFromRPH(cameraCalibrationInfo.Roll.Value, cameraCalibrationInfo.Pitch.Value, cameraCalibrationInfo.Heading.Value, out Quaternion camFromRobotOrientationQuaternion);
            // Quaternion products are not commutative, so the design rotation must stay on the
            // left of the calibration rotation. The product does not depend on the point, so it is
            // computed once, outside the loop.
            Quaternion combinedCameraOrientationQuaternion = designCameraOrientationQuaternion * camFromRobotOrientationQuaternion;
            
            for (int imageIndex = 0; imageIndex < trajectoryPointsAtImages.Length; imageIndex++)
            {
                RevoTrajectoryRPHPoint trajectoryPointAtImage = trajectoryPointsAtImages[imageIndex];

                QuaternionConversions.QuaternionFromRPH(trajectoryPointAtImage.Roll, trajectoryPointAtImage.Pitch, trajectoryPointAtImage.Heading, out Quaternion trajectoryQuaternion);

                if (!QuaternionLeverArms.RotateAndApplyLeverArms
                    (new GeoXYZDataPoint(trajectoryPointAtImage.X, trajectoryPointAtImage.Y, trajectoryPointAtImage.Z), leverArmOffsetInCamera, trajectoryQuaternion, out GeoXYZDataPoint cameraAbsolutePosition, out errorMessage))
                {
                    return false;
                }

                // The trajectory rotation is applied outermost. The camera mounting rotations are
                // expressed relative to the robot body.
                Quaternion trajectoryAndCameraCombinedOrientationQuaternion = trajectoryQuaternion * combinedCameraOrientationQuaternion;

                QuaternionConversions.RPHFromQuaternions(trajectoryAndCameraCombinedOrientationQuaternion, out double cameraRoll, out double cameraPitch, out double cameraHeading);

                cameraPosesAtImages[imageIndex] = new PoseData
                    (cameraAbsolutePosition.X, cameraAbsolutePosition.Y, cameraAbsolutePosition.Z, cameraRoll, cameraPitch, cameraHeading, true);

                // Image times come from the trajectory points, not from the image list's own Time
                // values.
                imageTimes[imageIndex] = trajectoryPointAtImage.TimeStamp;
            }

            errorMessage = "";
            return true;
        }

        /// <summary>
        /// The gs-vision file is always written first. A failure stops the remaining files, but any
        /// file already written stays on disk.
        /// </summary>
        private bool WriteOutputFiles(out string errorMessage)
        {
            if (!WriteGsVisionFile(out errorMessage))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(m_ImagePoseFileCreatorSettings.OrbitFileOut))
            {
                // Only file names are passed, with folders stripped. Names, times and poses are
                // matched by index.
                if (!OrbitImagePoseFile.WriteFileWithAngleConversion(
                    m_ImagePoseFileCreatorSettings.OrbitFileOut,
                    m_ImageFilePathsAndTimesOnTrajectory.Select(x => Path.GetFileName(x.FilePath)).ToArray(), m_ImageTimes, m_CameraPosesAtImages, out errorMessage))
                {
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(m_ImagePoseFileCreatorSettings.TerraFileOut))
            {
                if (!TerraImagePoseFile.WriteFileWithAngleConversion(
                    m_ImagePoseFileCreatorSettings.TerraFileOut,
                    m_ImageFilePathsAndTimesOnTrajectory.Select(x => Path.GetFileName(x.FilePath)).ToArray(), m_ImageTimes, m_CameraPosesAtImages, out errorMessage))
                {
                    return false;
                }
            }

            return true;
        }

        private bool WriteGsVisionFile(out string errorMessage)
        {
            PoseData robotRotationPose = null;
            // Only M1 and InstaX3 get a rotation about Y by HorizonRotationAroundYDegrees. Every
            // other scanner type passes null.
            if (m_ImagePoseFileCreatorSettings.ScannerType == ScannerType.M1 || m_ImagePoseFileCreatorSettings.ScannerType == ScannerType.InstaX3)
            {
                robotRotationPose = new PoseData(0, 0, 0, 0, RevoTrajectoryRPHPoint.HorizonRotationAroundYDegrees, 0, true);
            }

            // Carries only the lever arm translation, with an identity orientation. The camera
            // rotation goes in robotToCameraPose instead.
            PoseData robotToScannerPose = new PoseData
                (m_CameraCalibrationInfo.X, m_CameraCalibrationInfo.Y, m_CameraCalibrationInfo.Z, Quaternion.Identity, false);

            PoseData camRotationPose = null;
            // Left null when both angles are zero. For example, SetForInstaX3 (roll 0, heading 90)
            // produces a pose with heading 90.
            if (m_ImagePoseFileCreatorSettings.CameraRollAngle != 0 || m_ImagePoseFileCreatorSettings.PanoCentreAngleOffset != 0)
            {
                camRotationPose = new PoseData(0, 0, 0, m_ImagePoseFileCreatorSettings.CameraRollAngle, 0, m_ImagePoseFileCreatorSettings.PanoCentreAngleOffset, true);
            }

            double camRoll = 0;
            double camPitch = 0;
            double camHeading = 0;
            // Missing calibration angles default to 0 here, whereas CalculateCameraPoses requires
            // all three to be set.
            if (m_CameraCalibrationInfo != null)
            {
                if (m_CameraCalibrationInfo.Roll.HasValue)
                {
                    camRoll = m_CameraCalibrationInfo.Roll.Value;
                }
                if (m_CameraCalibrationInfo.Pitch.HasValue)
                {
                    camPitch = m_CameraCalibrationInfo.Pitch.Value;
                }
                if (m_CameraCalibrationInfo.Heading.HasValue)
                {
                    camHeading = m_CameraCalibrationInfo.Heading.Value;
                }
            }

            PoseData robotToCameraPose = new PoseData(0, 0, 0, camRoll, camPitch, camHeading, true);

            // The gs-vision file gets full image paths, unlike the name-only Orbit and Terra
            // files. Paths, image types, times and poses are matched by index.
            ImagePoseFileProperties imagePoseFileProperties = ImagePoseFileProperties.CreateVersion3Pt2(
                    m_ImagePoseFileCreatorSettings.DatasetName,
                    m_CameraDevice,
                    m_CameraDeviceVersion,
                    m_ImagePoseFileCreatorSettings.TrajectoryFileIn,
                    robotRotationPose,
                    robotToScannerPose,
                    camRotationPose,
                    robotToCameraPose,
                    m_ImageTimes,
                    m_ImageFilePathsAndTimesOnTrajectory.Select(x => x.FilePath).ToArray(),
                    m_CameraPosesAtImages,
                    m_ImageFilePathsAndTimesOnTrajectory.Select(x => x.ImageType).ToArray(),
                    m_ImagePoseFileCreatorSettings.ScannerTypeForMetadata);

            return ConnectImagePoseFile.WriteFile(imagePoseFileProperties, m_ImagePoseFileCreatorSettings.GSVisionFileOut, out errorMessage);
        }
    }
}
