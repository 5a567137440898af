/*
 * Finds the rotation correction between a camera and a scanner from tie points, measures how well
 * the points agree before and after the correction, and writes the results out. Calibrate runs the
 * steps in a fixed order. ParseImagePoses reads the pose file and resets the cached state. Each
 * tie point's scan point is moved into its image's frame. A quaternion fit over all matched pairs
 * gives the rotation correction. The mismatch is measured again with that correction applied.
 * Per-image transforms are built lazily from the pose data and cached by image index.
 * m_CorrectionRPH, when set, is folded into every transform built. The Optimised* properties and
 * m_OptimisedRotation hold the result that the report and the calibration-file writers read, so
 * those writers only give meaningful values after a successful Calibrate.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using MathNet.Spatial.Euclidean;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;
using GarviTor.Connect.Viewer;
using GarviTor.Maths.Quaternions;
using GarviTor.Vision.Calibration;
using GarviTor.Vision.BoresightCalibration.DataStructures;
using GarviTor.Utilities.Collections;
using GarviTor.General.JsonUtilities;
using ImagePose = GarviTor.Connect.Viewer.ConnectImagePoseFile.ImagePose;
using Quaternion = System.Numerics.Quaternion;


namespace GarviTor.Vision.BoresightCalibration
{
    public partial class BoresightCalibrator
    {
        // Fields

        private const int s_MinimumRequiredXYZPoints = 3;
        /// <summary>
        /// Image names are this prefix followed by exactly s_DigitsInStitchedFileName digits, for
        /// example "p000042".
        /// </summary>
        private static readonly string s_PanoImagePrefix = "p";
        /// <summary>
        /// The format string "000000" zero-pads an index to six digits: 42 becomes "000042".
        /// </summary>
        private static readonly string s_ProcessedFileNameFormatString = new string('0', 6);
        private const int s_DigitsInStitchedFileName = 6;

        private readonly string m_ImagePoseFile;
        private readonly List<Vector3D> m_ReflectorCentres;
        private readonly double m_HorizontalPixelsPerRadian;
        private readonly double m_VerticalPixelsPerRadian;
        private readonly double m_HorizontalAngleShiftRadians;
        private readonly double m_VerticalAngleShiftRadians;
        private readonly Action<string> m_ProgressUpdate;

        /// <summary>
        /// Maps an image index to its built transform. ParseImagePoses clears it so that stale
        /// poses are not reused.
        /// </summary>
        private Dictionary<int, ImageTransform> m_ImageTransforms = new Dictionary<int, ImageTransform>();

        private List<XYZDataSet> m_XYZDataSets;
        private List<ImagePose> m_ImagePoseData;
        /// <summary>
        /// A null value means transforms are built from the raw poses. When set, its roll, pitch
        /// and heading are turned into a quaternion and multiplied onto each image orientation.
        /// </summary>
        private ImagePose m_CorrectionRPH;
        private List<string> m_ImageFileNames;
        private double m_RollFromPoseFile;
        private double m_PitchFromPoseFile;
        private double m_HeadingFromPoseFile;
        private double m_RollCorrection;
        private double m_PitchCorrection;
        private double m_HeadingCorrection;
        private Quaternion m_OptimisedRotation;


        // Properties

        public double PreCalRoll { get; private set; }
        /// <summary>
        /// These start as the offsets read from the pose file and are overwritten by differing
        /// pre-calibration offsets. The fitted correction is applied on top of them.
        /// </summary>
        public double PreCalPitch { get; private set; }
        public double PreCalHeading { get; private set; }


        public double OptimisedRoll { get; private set; }
        public double OptimisedPitch { get; private set; }
        public double OptimisedHeading { get; private set; }


        /// <summary>
        /// Both mismatch values are average point-to-point distances scaled by 100, so they are in
        /// centimetres when the positions are in metres.
        /// </summary>
        public double InitialMismatch { get; private set; }
        public double CalibratedMismatch { get; private set; }


        public List<string> ImageFileNames
        {
            get 
            {
                // The list is built lazily and cached until ParseImagePoses resets it. A pose
                // whose FileName has no prefix-plus-six-digits part adds an empty string, because
                // a failed match yields an empty group value. Example: "dir/p000123.jpg" gives
                // "p000123".
                if (m_ImagePoseData == null)
                    return null;

                if(m_ImageFileNames == null)
                {
                    Regex imageNameRegex = new Regex($@"({s_PanoImagePrefix}\d{{{s_DigitsInStitchedFileName}}})");

                    m_ImageFileNames = new List<string>();
                    foreach (ImagePose imagePose in m_ImagePoseData)
                    {
                        try
                        {
                            Match match = imageNameRegex.Match(imagePose.FileName);
                            m_ImageFileNames.Add(match.Groups[1].Value);
                        }
                        catch { }
                    }
                }

                return m_ImageFileNames; 
            }
        }


        // Methods

        public BoresightCalibrator(List<XYZDataSet> xyzDataSets, string imagePoseFile, Action<string> onProgressUpdate)
        {
            // This is the only constructor that sets data sets and a progress callback, so
            // Calibrate and the report need it.
            m_XYZDataSets = xyzDataSets;
            m_ImagePoseFile = imagePoseFile;
            m_ProgressUpdate = onProgressUpdate;
        }

        public BoresightCalibrator(string imagePoseFile)
        {
            m_ImagePoseFile = imagePoseFile;
        }


        /// <summary>
        /// Loads the poses, then applies any differing pre-calibration offsets, before per-point
        /// distances are requested.
        /// </summary>
        public bool InitialiseForIndividualDistanceCalculations(ImagePose preCalOffsets, out string errorMessage)
        {
            if(!ParseImagePoses(out errorMessage))
                return false;

            SetPreCalRPHOffsets(preCalOffsets);

            return true;
        }

        public bool GetDistanceBetweenImageAndScanPoint(
            double xPixel, double yPixel, string imageName,
            double scanX, double scanY, double scanZ,
            out double distance, out string errorMessage)
        {
            distance = 0;

            // The image index is fixed at 0 because the transform is found by name below, not
            // through this point.
            CameraAndScanPoint camAndScan = new CameraAndScanPoint(0, xPixel, yPixel);

            if(!GetImageTransform(imageName, out ImageTransform transform, out errorMessage))
                return false;

            if (transform == null)
                return false;

            // The scan point is moved into the image frame. The camera point is then scaled
            // against it, and the distance is taken between the two positions in that frame.
            Vector3D scan = transform.TransformPoint(new Vector3D(scanX, scanY, scanZ));
            camAndScan.AddScanPointAndScaleCameraPoint(scan);

            distance = (scan - camAndScan.CameraPoint.Position).Length;

            return true;
        }
        

        public bool Calibrate(out string errorMessage)
        {
            return Calibrate(preCalOffsets: null, out errorMessage);
        }

        public bool Calibrate(ImagePose preCalOffsets, out string errorMessage)
        {
            // The count is of data sets, not of individual camera/scan pairs. Null or fewer than
            // three data sets fails before any file is read.
            if (m_XYZDataSets == null || m_XYZDataSets.Count < s_MinimumRequiredXYZPoints)
            {
                errorMessage = $"A minimum of {s_MinimumRequiredXYZPoints} points are required.";
                return false;
            }

            // Parsing resets the transform cache and the correction, so repeated calls start from
            // the freshly read poses. The pre-calibration offsets must be set after parsing and
            // before any transform is built, or they would not reach the cache.
            if(!ParseImagePoses(out errorMessage))
                return false;

            if(preCalOffsets != null)
                SetPreCalRPHOffsets(preCalOffsets);

            if (!TransformScanPointAndScaleCameraPoint(out errorMessage))
                return false;

            if (!ComputeOptimalRotationCorrectionQuaternion(out errorMessage))
                return false;

            if (!ComputeAveragePointMismatch(out errorMessage))
                return false;

            return true;
        }


        /// <summary>
        /// Drops the first character and parses the rest: "p000042" gives 42. A null, empty or
        /// non-numeric remainder returns false with −1.
        /// </summary>
        public static bool GetImageIndex(string fileName, out int imageIndex)
        {
            try
            {
                imageIndex = Int32.Parse(fileName.Remove(0, 1));
                return true;
            }
            catch
            {
                imageIndex = -1;
                return false;
            }
        }


        /// <summary>
        /// A correction is only recorded when at least one angle differs from the pose-file value.
        /// It holds the difference: a file roll of 1.0 with a pre-cal roll of 1.5 gives a roll
        /// correction of 0.5. A null Roll, Pitch or Heading makes .Value throw.
        /// </summary>
        private void SetPreCalRPHOffsets(ImagePose preCalOffsets)
        {
            if (preCalOffsets == null)
                return;

            if (m_RollFromPoseFile != preCalOffsets.Roll.Value ||
                m_PitchFromPoseFile != preCalOffsets.Pitch.Value ||
                m_HeadingFromPoseFile != preCalOffsets.Heading.Value)
            {
                PreCalRoll = preCalOffsets.Roll.Value;
                PreCalPitch = preCalOffsets.Pitch.Value;
                PreCalHeading = preCalOffsets.Heading.Value;

                m_CorrectionRPH = new ImagePose
                {
                    Roll = PreCalRoll - m_RollFromPoseFile,
                    Pitch = PreCalPitch - m_PitchFromPoseFile,
                    Heading = PreCalHeading - m_HeadingFromPoseFile
                };
            }
        }


        private bool ParseImagePoses(out string errorMessage)
        {
            if (!ConnectImagePoseFile.ReadFile(m_ImagePoseFile, out var imagePoseFile, out errorMessage))
                return false;

            m_ImagePoseData = imagePoseFile.ImagePoseData;
            m_ImageFileNames = null;
            // Cleared so transforms and the correction are rebuilt from the newly read poses.
            m_ImageTransforms.Clear();
            m_CorrectionRPH = null;

            // The offsets come from the pose file's metadata and become the default
            // pre-calibration angles until SetPreCalRPHOffsets changes them.
            double rollOffset = 0, pitchOffset = 0, headingOffset = 0;
            if (!ConnectImagePoseFile.GetRPHOffsets(imagePoseFile.MetaData, out rollOffset, out pitchOffset, out headingOffset, out errorMessage))
                return false;

            m_RollFromPoseFile = rollOffset;
            m_PitchFromPoseFile = pitchOffset;
            m_HeadingFromPoseFile = headingOffset;

            PreCalRoll = m_RollFromPoseFile;
            PreCalPitch = m_PitchFromPoseFile;
            PreCalHeading = m_HeadingFromPoseFile;

            return true;
        }


        private bool TransformScanPointAndScaleCameraPoint(out string errorMessage)
        {
            m_ProgressUpdate?.Invoke("Applying image poses to data points...");

            foreach (XYZDataSet xyzDataSet in m_XYZDataSets)
            {
                
                foreach (CameraAndScanPoint camAndScanPoint in xyzDataSet.CameraAndScanPoints)
                {
                    int imageIndex = camAndScanPoint.UnscaledCameraPoint.ImageIndex;

                    // The pattern is not anchored, so "p000042" matches any pose FileName that
                    // contains it.
                    var requiredFileName = new Regex($"{s_PanoImagePrefix + imageIndex.ToString(s_ProcessedFileNameFormatString)}");
                    if (!GetImageTransform(requiredFileName, imageIndex, $"image index {imageIndex}", out ImageTransform transform, out errorMessage))
                        return false;

                    // Points whose image has no pose are skipped and keep no transformed value, so
                    // the later steps leave them out.
                    if(transform != null)
                        camAndScanPoint.AddScanPointAndScaleCameraPoint(transform.TransformPoint(xyzDataSet.ScanPoint));
                }
            }
            
            errorMessage = "";
            return true;
        }


        private bool GetImageTransform(string fileName, out ImageTransform transform, out string errorMessage)
        {
            int imageIndex;
            try
            {
                // The pattern is anchored, and a non-matching name yields an empty group, which
                // makes Int32.Parse throw and sends control to the catch block.
                Regex regex = new Regex($"^{s_PanoImagePrefix}(\\d{{{s_DigitsInStitchedFileName}}})");
                imageIndex = Int32.Parse(regex.Match(fileName).Groups[1].Value);
            }
            catch
            {
                transform = null;
                errorMessage = "Image name " + fileName + " not in required format.";
                return false;
            }

            // The image name itself becomes the search pattern for the pose FileName. The index is
            // used only as the cache key.
            Regex requiredFileName = new Regex(fileName);

            return GetImageTransform(requiredFileName, imageIndex, "image " + fileName, m_ImageTransforms, out transform, out errorMessage);
        }


        private bool GetImageTransform(Regex requiredFileName, int imageIndex, string imageIdentifierMessage, out ImageTransform transform, out string errorMessage)
        {
            return GetImageTransform(requiredFileName, imageIndex, imageIdentifierMessage, m_ImageTransforms, out transform, out errorMessage);
        }


        /// <summary>
        /// On success a transform is returned, or null when no pose matches or the pose data is
        /// missing: both cases are caught and still return true. False is returned only when
        /// ImageTransform.Create fails. A built transform is added to the dictionary passed in, so
        /// a different dictionary can hold transforms built under a different correction.
        /// </summary>
        private bool GetImageTransform(Regex requiredFileName, int imageIndex, string imageIdentifierMessage, 
            Dictionary<int, ImageTransform> imageTransforms, out ImageTransform transform, out string errorMessage)
        {
            if (imageTransforms.ContainsKey(imageIndex))
            {
                transform = imageTransforms[imageIndex];
            }
            else
            {
                // Load from 'ImagePoseData'
                try
                {
                    ImagePose imagePose = m_ImagePoseData.First(x => requiredFileName.IsMatch(x.FileName));

                    ImagePose imagePoseToUse = imagePose;
                    if (m_CorrectionRPH != null)
                    {
                        Quaternion imageOrientation = default;
                        Quaternion correctionOrientation = default;
                        QuaternionConversions.QuaternionFromRPH(imagePose.Roll.Value, imagePose.Pitch.Value, imagePose.Heading.Value, out imageOrientation);
                        QuaternionConversions.QuaternionFromRPH(m_CorrectionRPH.Roll.Value, m_CorrectionRPH.Pitch.Value, m_CorrectionRPH.Heading.Value, out correctionOrientation);
                        // The correction is applied after the image orientation in the quaternion
                        // product.
                        Quaternion calibratedOrientation = imageOrientation * correctionOrientation;

                        imagePoseToUse.QW = calibratedOrientation.W;
                        imagePoseToUse.QX = calibratedOrientation.X;
                        imagePoseToUse.QY = calibratedOrientation.Y;
                        imagePoseToUse.QZ = calibratedOrientation.Z;
                    }


                    transform = ImageTransform.Create(imagePoseToUse, out errorMessage);
                    if (transform == null)
                        return false;

                    imageTransforms.Add(imageIndex, transform);
                }
                catch
                {
                    transform = null;
                }
            }

            errorMessage = "";
            return true;
        }


        /// <summary>
        /// The rotation is fitted with a quaternion method over every pair that has a transformed
        /// value. Both point sets are centred on their means. A 4×4 matrix is summed from each
        /// pair's two quaternion-product matrices. The eigenvector in column 3 of its symmetric
        /// decomposition gives the correction. The correction is then composed onto the
        /// pre-calibration rotation to give the optimised angles.
        /// </summary>
        private bool ComputeOptimalRotationCorrectionQuaternion(out string errorMessage)
        {
            m_ProgressUpdate?.Invoke("Computing the optimal rotation offset...");

            Vector3D imageMean = new Vector3D(0, 0, 0);
            Vector3D scanMean = new Vector3D(0, 0, 0);
            int tiePointCount = 0;

            foreach (XYZDataSet xyzDataSet in m_XYZDataSets)
            {
                foreach (CameraAndScanPoint camAndScanPoint in xyzDataSet.CameraAndScanPoints)
                {
                    // Points without a transformed value had no matching pose in
                    // TransformScanPointAndScaleCameraPoint and are left out of both the means and
                    // the sum.
                    if (camAndScanPoint.HasTransformedValue)
                    {
                        imageMean += camAndScanPoint.TransformedScanPoint;
                        scanMean += camAndScanPoint.CameraPoint.Position;

                        tiePointCount++;
                    }
                }
            }

            // With no points carrying a transformed value no rotation can be computed.
            if (tiePointCount == 0)
            {
                errorMessage = "No points could be matched to an image pose.";
                return false;
            }

            // Example: two pairs with transformed scan points (0,0,0) and (2,0,0) give an
            // imageMean of (1,0,0).
            imageMean /= tiePointCount;
            scanMean /= tiePointCount;


            Matrix<double> covariance = Matrix<double>.Build.Dense(4, 4);

            foreach (XYZDataSet xyzDataSet in m_XYZDataSets)
            {
                foreach (CameraAndScanPoint camAndScanPoint in xyzDataSet.CameraAndScanPoints)
                {
                    if (camAndScanPoint.HasTransformedValue)
                    {
                        Vector3D imagePoint = camAndScanPoint.CameraPoint.Position - scanMean;
                        Vector3D scanPoint = camAndScanPoint.TransformedScanPoint - imageMean;


                        // The two matrices use opposite signs in their lower-right 3×3 blocks, for
                        // the camera point and the scan point respectively.
                        Matrix<double> left_matrix = Matrix<double>.Build.DenseOfRowArrays(new []{
                            new double[]{ 0,              -imagePoint.X, -imagePoint.Y, -imagePoint.Z },
                            new double[]{ imagePoint.X,               0, +imagePoint.Z, -imagePoint.Y },
                            new double[]{ imagePoint.Y,   -imagePoint.Z,            0, +imagePoint.X },
                            new double[]{ imagePoint.Z,   +imagePoint.Y, -imagePoint.X,            0 }
                        });

                        Matrix<double> right_matrix = Matrix<double>.Build.DenseOfRowArrays(new[]{
                            new double[]{ 0,             -scanPoint.X, -scanPoint.Y, -scanPoint.Z },
                            new double[]{ scanPoint.X,             0, -scanPoint.Z, +scanPoint.Y },
                            new double[]{ scanPoint.Y,   +scanPoint.Z,           0, -scanPoint.X },
                            new double[]{ scanPoint.Z,   -scanPoint.Y, +scanPoint.X,           0 }
                        });

                        covariance += left_matrix.Transpose() * right_matrix;
                    }
                }
            }


            Quaternion rotationCorrection;
            try
            {
                // Column 3 of the eigenvector matrix is read as (w, x, y, z) from rows 0–3, and
                // System.Numerics.Quaternion takes (x, y, z, w).
                Evd<double> eigenVectors = covariance.Evd(Symmetricity.Symmetric);
                
                // Note: G1 -> eigenVectors.EigenVectors[0, 3]
                //       G2 -> eigenVectors.EigenVectors[1, 3]
                //       G3 -> eigenVectors.EigenVectors[2, 3]
                //       G4 -> eigenVectors.EigenVectors[3, 3]

                rotationCorrection = new Quaternion(
                    (float)eigenVectors.EigenVectors[1, 3],     // G2
                    (float)eigenVectors.EigenVectors[2, 3],     // G3
                    (float)eigenVectors.EigenVectors[3, 3],     // G4
                    (float)eigenVectors.EigenVectors[0, 3]      // G1
                    );

                // Need to deal with negative W element
                if (rotationCorrection.W < 0)
                    rotationCorrection *= -1;
            }
            catch (Exception ex)
            {
                errorMessage = $"Error while computing rotation correction quaternion ({ex.Message}).";
                return false;
            }

            QuaternionConversions.RPHFromQuaternions(rotationCorrection, out double rollCorrection, out double pitchCorrection, out double headingCorrection);
            Quaternion preQuaternion = default;
            QuaternionConversions.QuaternionFromRPH(PreCalRoll, PreCalPitch, PreCalHeading, out preQuaternion);
            // The correction is multiplied after the pre-calibration rotation, the same order used
            // when correcting image poses.
            m_OptimisedRotation = preQuaternion * rotationCorrection;
            QuaternionConversions.RPHFromQuaternions(m_OptimisedRotation, out double optRoll, out double optPitch, out double optHeading);

            m_RollCorrection = rollCorrection;
            m_PitchCorrection = pitchCorrection;
            m_HeadingCorrection = headingCorrection;


            OptimisedRoll = optRoll;
            OptimisedPitch = optPitch;
            OptimisedHeading = optHeading;

            errorMessage = "";
            return true;
        }


        /// <summary>
        /// The first pass averages the distances from the existing transforms; this count is
        /// non-zero because the rotation step fails on zero pairs. The second pass sets the RPH
        /// correction, rebuilds the transforms into a separate dictionary so the uncorrected cache
        /// is not reused, and re-measures. Afterwards m_CorrectionRPH is put back as it was before
        /// this call.
        /// </summary>
        private bool ComputeAveragePointMismatch(out string errorMessage)
        {
            m_ProgressUpdate?.Invoke("Computing the average point mismatch...");

            double averageMismatchCentimetres = 0;
            int tiePointCount = 0;

            double euclideanMeter = 0;
            foreach (XYZDataSet xyzDataSet in m_XYZDataSets)
            {
                foreach (CameraAndScanPoint camAndScanPoint in xyzDataSet.CameraAndScanPoints)
                {
                    if (camAndScanPoint.HasTransformedValue)
                    {
                        euclideanMeter += (camAndScanPoint.TransformedScanPoint - camAndScanPoint.CameraPoint.Position).Length;
                        tiePointCount++;
                    }
                }
            }

            // Example: three pairs 0.01, 0.02 and 0.03 apart sum to 0.06, and 0.06 × (100 / 3) =
            // 2.0.
            InitialMismatch = euclideanMeter * (100.0 / (double)tiePointCount);

            ImagePose originalCorrectionRPH = null;
            if (m_CorrectionRPH == null)
            {
                m_CorrectionRPH = new ImagePose
                {
                    Roll = m_RollCorrection,
                    Pitch = m_PitchCorrection,
                    Heading = m_HeadingCorrection
                };
            }
            else
            {
                // Avoid modifying original correction RPH
                originalCorrectionRPH = new ImagePose
                {
                    Roll = m_CorrectionRPH.Roll,
                    Pitch = m_CorrectionRPH.Pitch,
                    Heading = m_CorrectionRPH.Heading,
                };

                // The existing correction and the fitted correction are added angle by angle, not
                // composed as quaternions.
                m_CorrectionRPH = new ImagePose
                {
                    Roll = m_CorrectionRPH.Roll + m_RollCorrection,
                    Pitch = m_CorrectionRPH.Pitch + m_PitchCorrection,
                    Heading = m_CorrectionRPH.Heading + m_HeadingCorrection
                };
            }

            Dictionary<int, ImageTransform> newImageTransformDictionary = new Dictionary<int, ImageTransform>();
            euclideanMeter = 0;
            tiePointCount = 0;
            foreach (XYZDataSet xyzDataSet in m_XYZDataSets)
            {
                foreach (CameraAndScanPoint camAndScanPoint in xyzDataSet.CameraAndScanPoints)
                {
                    int imageIndex = camAndScanPoint.UnscaledCameraPoint.ImageIndex;

                    var requiredFileName = new Regex($"{s_PanoImagePrefix + imageIndex.ToString(s_ProcessedFileNameFormatString)}");

                    if (!GetImageTransform(requiredFileName, imageIndex, $"image index {imageIndex}", newImageTransformDictionary, out ImageTransform transform, out errorMessage))
                        return false;

                    if (transform != null)
                    {
                        // This re-scales the camera point against the corrected scan point, so the
                        // distance below is measured under the new rotation.
                        camAndScanPoint.AddScanPointAndScaleCameraPoint(transform.TransformPoint(xyzDataSet.ScanPoint));
                        euclideanMeter += (camAndScanPoint.TransformedScanPoint - camAndScanPoint.CameraPoint.Position).Length;
                        tiePointCount++;
                    }
                }
            }
            
            m_CorrectionRPH = originalCorrectionRPH;

            // If no pair finds a pose in this pass, tiePointCount is 0, so 0 × (100 / 0) gives
            // NaN.
            averageMismatchCentimetres = euclideanMeter * (100.0 / (double)tiePointCount);

            CalibratedMismatch = averageMismatchCentimetres;

            errorMessage = "";
            return true;
        }


        public bool WriteNewCameraCalFile(string inputFilePath, string outputFilePath, out string errorMessage)
        {
            return WriteNewCameraCalFile(inputFilePath, outputFilePath, null, out errorMessage);
        }

        
        /// <summary>
        /// The input file is read, its system roll, pitch, heading and quaternion are replaced with
        /// the optimised values, and the result is written to the output path. All other content is
        /// kept, except Source, which is replaced with a new DataSource.
        /// </summary>
        public bool WriteNewCameraCalFile(string inputFilePath, string outputFilePath, string calibrationNotes, out string errorMessage)
        {
            m_ProgressUpdate?.Invoke("Updating the camera calibration file...");

            if (!ReadCameraCalFile(inputFilePath, out CameraCalibrationFile cameraCalibration, out errorMessage))
                return false;

            try
            {
                cameraCalibration.SystemCalibration.Roll = OptimisedRoll;
                cameraCalibration.SystemCalibration.Pitch = OptimisedPitch;
                cameraCalibration.SystemCalibration.Heading = OptimisedHeading;

                cameraCalibration.SystemCalibration.QW = m_OptimisedRotation.W;
                cameraCalibration.SystemCalibration.QX = m_OptimisedRotation.X;
                cameraCalibration.SystemCalibration.QY = m_OptimisedRotation.Y;
                cameraCalibration.SystemCalibration.QZ = m_OptimisedRotation.Z;

                cameraCalibration.MetaData.Source = new DataSource();
                if (!String.IsNullOrEmpty(calibrationNotes))
                {
                    // Notes are appended after a backslash separator. A null CalibrationDetails
                    // throws, and the catch below reports that as a write failure.
                    cameraCalibration.MetaData.CalibrationDetails.CalibrationNotes += @"\" + calibrationNotes;
                }

                string directoryName = Path.GetDirectoryName(outputFilePath);
                if (!String.IsNullOrEmpty(directoryName))
                    Directory.CreateDirectory(directoryName);
            }

            catch (Exception ex)
            {
                errorMessage = $"Unable to write results to camera calibration file ({ex.Message}).";
                return false;
            }

            return JsonFileIO<CameraCalibrationFile>.WriteToFile(outputFilePath, cameraCalibration, "camera calibration", out errorMessage);
        }


        /// <summary>
        /// Returns true even when one of the three angles is missing; in that case rphFromFile
        /// stays null, so callers must check it.
        /// </summary>
        public static bool GetCameraCalRPH(string inputFilePath, out ImagePose rphFromFile, out string errorMessage)
        {
            rphFromFile = null;

            if (!ReadCameraCalFile(inputFilePath, out CameraCalibrationFile cameraCalFile, out errorMessage))
                return false;

            if (cameraCalFile.SystemCalibration.Roll.HasValue)
                if (cameraCalFile.SystemCalibration.Pitch.HasValue)
                    if (cameraCalFile.SystemCalibration.Heading.HasValue)
                        rphFromFile = new ImagePose
                        {
                            Roll = cameraCalFile.SystemCalibration.Roll.Value,
                            Pitch = cameraCalFile.SystemCalibration.Pitch.Value,
                            Heading = cameraCalFile.SystemCalibration.Heading.Value,
                        };
            
            return true;
        }
        private static bool ReadCameraCalFile(string inputFilePath, out CameraCalibrationFile cameraCalibration, out string errorMessage)
        {
            cameraCalibration = null;
            try
            {
                cameraCalibration = JsonFileIO<CameraCalibrationFile>.ReadFromFile(inputFilePath, "camera calibration", out errorMessage);
                // JsonFileIO reports problems through a non-empty error message, which is treated
                // as failure before the result is examined.
                if (!String.IsNullOrEmpty(errorMessage))
                    return false;

                if (cameraCalibration == null)
                {
                    errorMessage = "Could not read from the camera calibration file.";
                    return false;
                }

                if (cameraCalibration.SystemCalibration == null)
                {
                    errorMessage = "Could not find the 'systemCalibration' property in the camera calibration file.";
                    return false;
                }

                return true;
            }

            catch (Exception ex)
            {
                errorMessage = $"Unable to read camera calibration file ({ex.Message}).";
                return false;
            }
        }


        public bool WriteCalibrationReport(string reportFilePath, out string errorMessage)
        {
            return WriteCalibrationReport(reportFilePath, null, null, out errorMessage);
        }

        /// <summary>
        /// A non-null initialMismatch replaces the stored InitialMismatch in the report. Directory
        /// creation and the average below run outside the try, so their exceptions reach the
        /// caller. The average divides by the number of data sets, which is NaN for an empty list.
        /// </summary>
        public bool WriteCalibrationReport(string reportFilePath, string cameraSerialNumber, double? initialMismatch, out string errorMessage)
        {
            m_ProgressUpdate?.Invoke("Writing the calibration report file...");

            string directoryName = Path.GetDirectoryName(reportFilePath);
            if (!String.IsNullOrEmpty(directoryName))
                Directory.CreateDirectory(directoryName);

            double averageNumImagesPerTiePoint = 0;
            foreach (XYZDataSet xyzDataSet in m_XYZDataSets)
            {
                averageNumImagesPerTiePoint += xyzDataSet.CameraAndScanPoints.Count;
            }
            // Example: data sets holding 3, 3, 4 and 2 pairs give 12 / 4 = 3.000.
            averageNumImagesPerTiePoint /= m_XYZDataSets.Count;

            string quaternionFormat = "f5";
            string mainValueFormat = "f3";
            double report_initialMismatch = (initialMismatch != null) ? initialMismatch.Value : this.InitialMismatch;
            
            try
            {
                using (StreamWriter sw = File.CreateText(reportFilePath))
                {
                    if (!String.IsNullOrEmpty(cameraSerialNumber))
                    {
                        sw.WriteLine("Camera Serial Number: " + cameraSerialNumber);
                        sw.WriteLine("");
                    }
                        
                    sw.WriteLine("Average number of images per tie point: " + averageNumImagesPerTiePoint.ToString(mainValueFormat));
                    sw.WriteLine("");

                    sw.WriteLine("Optimal offset rotation:");
                    
                    sw.WriteLine("");
                    sw.WriteLine("  RPH (ZYX):");
                    sw.WriteLine("    Roll: " + this.OptimisedRoll.ToString(mainValueFormat));
                    sw.WriteLine("    Pitch: " + this.OptimisedPitch.ToString(mainValueFormat));
                    sw.WriteLine("    Heading: " + this.OptimisedHeading.ToString(mainValueFormat));

                    sw.WriteLine("");
                    sw.WriteLine("  Quaternion (WXYZ):");
                    // The quaternion is printed in W, X, Y, Z order to five decimals. All other
                    // values use three decimals.
                    sw.WriteLine("    [" + 
                        this.m_OptimisedRotation.W.ToString(quaternionFormat) + ", " +
                        this.m_OptimisedRotation.X.ToString(quaternionFormat) + ", " +
                        this.m_OptimisedRotation.Y.ToString(quaternionFormat) + ", " +
                        this.m_OptimisedRotation.Z.ToString(quaternionFormat) + "]");

                    sw.WriteLine("");
                    sw.WriteLine("Average point mismatch (cm):");
                    sw.WriteLine("  Before calibration: " + report_initialMismatch.ToString(mainValueFormat));
                    sw.WriteLine("  After calibration: " + this.CalibratedMismatch.ToString(mainValueFormat));
                }
            }

            catch (Exception ex)
            {
                errorMessage = $"Unable to write calibration report file ({ex.Message}).";
                return false;
            }

            errorMessage = "";
            return true;
        }

    }
}
