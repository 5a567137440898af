/*
 * Builds a 4x4 camera calibration matrix from a parsed image pose file, branching on the file
 * version and the data frame it declares. It starts from identity and returns early for version 3
 * files already in a camera frame. Otherwise it validates the calibration metadata, builds a
 * calibration transform for each version, and for Camera or Traj frames multiplies the system pose
 * in on the right. Failures return false with a message, and the out matrix is null on most
 * failure paths.
 */
using System;
using System.Linq;
using GarviTor.General.Extensions;
using GarviTor.Maths.Quaternions;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.Transformations;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Connect.Viewer
{
    public static class ConnectImagePoseFileExtensions
    {
        /// <summary>
        /// Get the calibration matrix from the file contents, depending on file version.
        /// </summary>
        /// <param name="imagePoseFileContents">The image pose file containing the calibration.</param>
        /// <param name="cameraCalibrationMatrix">The constructed calibration matrix.</param>
        /// <param name="errorMessage">If the construction failed, provides a reason why.</param>
        /// <returns>Success.</returns>
        public static bool GetCameraCalibrationMatrix(this ConnectImagePoseFile.ImagePoseFileMetadata imagePoseFileContents,
            out Matrix<double> cameraCalibrationMatrix, out string errorMessage)
        {
            ConnectImagePoseFile.Frame dataFrame = default;

            // The frame is stored as description text, so unrecognised text stops the method here
            // before any matrix is built.
            if(!imagePoseFileContents.SystemInfo.Frame.EnumValueFromDescription(ref dataFrame))
            {
                cameraCalibrationMatrix = null;
                errorMessage = "Could not recognise the vision file camera frame type: " + imagePoseFileContents.SystemInfo.Frame;
                return false;
            }

            //Set default.
            cameraCalibrationMatrix = Matrix<double>.Build.DenseIdentity(4);

            //Get the file version.
            ConnectImagePoseFile.FileVersion fileVersion;

            // On failure the message comes from GetVersionNumber and the matrix is reset to null.
            if(!ConnectImagePoseFile.GetVersionNumber(imagePoseFileContents, out fileVersion, out errorMessage))
            {
                cameraCalibrationMatrix = null;
                return false;
            }

            // Version 3 files in the Camera or CameraCalibrated frame need no correction, so the
            // identity set above is returned as the result.
            if((fileVersion == ConnectImagePoseFile.FileVersion.V3Point0 ||
                fileVersion == ConnectImagePoseFile.FileVersion.V3Point1 ||
                fileVersion == ConnectImagePoseFile.FileVersion.V3Point2) &&
                (dataFrame == ConnectImagePoseFile.Frame.Camera ||
                dataFrame == ConnectImagePoseFile.Frame.CameraCalibrated))
            {
                errorMessage = string.Empty;
                return true;                    
            }

            //Validate the calibration metadata.
            if(!ConnectImagePoseFile.ValidateCalibrationMetaData(imagePoseFileContents, fileVersion, out errorMessage))
            {
                // On this path the out matrix is still the identity, not null, and errorMessage
                // holds whatever the validator wrote.
                return false;
            }

			//Construct the calibration matrix.
	        switch(fileVersion)
	        {
		        // Version 1 takes its calibration transform from Calibration, and version 2 takes
		        // it from CalibrationAdjustment.
		        case ConnectImagePoseFile.FileVersion.V1Point0:
                    cameraCalibrationMatrix = Transformations.CreateTransformationMatrix(imagePoseFileContents.SystemInfo.Calibration);
					break;
		        case ConnectImagePoseFile.FileVersion.V2Point0:
			        cameraCalibrationMatrix 
				        = Transformations.CreateTransformationMatrix(imagePoseFileContents.SystemInfo.CalibrationAdjustment);
					break;
                case ConnectImagePoseFile.FileVersion.V3Point0:
                case ConnectImagePoseFile.FileVersion.V3Point1:
                    // Only the first operation with a matching ID is used; a missing list or a
                    // missing operation gives null through the ?. chain.
                    var offsetRotationOperation = imagePoseFileContents.SystemInfo.TransformOperations?.FirstOrDefault(x => x.Operation == ConnectImagePoseFile.OffsetRotationOperationID)?.Payload;
                    // Without an offset rotation the calibration stays the identity.
                    if (offsetRotationOperation != null)
                    {
                        double qw, qx, qy, qz;
                        // Roll, pitch and heading become a quaternion; each nullable angle must
                        // hold a value because .Value is read directly.
                        QuaternionConversions.QuaternionFromRPH(
                            offsetRotationOperation.Roll.Value,
                            offsetRotationOperation.Pitch.Value,
                            offsetRotationOperation.Heading.Value,
                            out qw, out qx, out qy, out qz);
                        // The translation is zero, so the offset contributes rotation only.
                        cameraCalibrationMatrix = Transformations.CreateTransformationMatrix(qw, qx, qy, qz, 0, 0, 0);
                    }
                    break;
			    // Any other version fails here with the raw version text, including V3Point2,
			    // which reaches this point only outside the Camera and CameraCalibrated frames.
			    default:
                    cameraCalibrationMatrix = null;
				    errorMessage = "Could not recognise the vision file version: " + imagePoseFileContents.Version;
				    return false;
	        }

            //Apply the camera poses if we have them.
            if(dataFrame == ConnectImagePoseFile.Frame.Camera || dataFrame == ConnectImagePoseFile.Frame.Traj)
            {
                // Only Camera and Traj frames get a pose. A version 3 file reaches this switch
                // only in the Traj frame, since the Camera case returned early, and
                // CameraCalibrated skips the pose.
                switch(fileVersion)
                {
                    case ConnectImagePoseFile.FileVersion.V1Point0:
                        // The pose goes on the right, so the result is calibration times pose; for
                        // example, an identity calibration times the lever arms gives the
                        // lever-arm transform.
                        cameraCalibrationMatrix
                            = cameraCalibrationMatrix.Multiply(Transformations.CreateTransformationMatrix(imagePoseFileContents.SystemInfo.LeverArms));
                        break;
                    case ConnectImagePoseFile.FileVersion.V2Point0:
                        cameraCalibrationMatrix
                            = cameraCalibrationMatrix.Multiply(Transformations.CreateTransformationMatrix(imagePoseFileContents.SystemInfo.SystemCalibration));
                        break;
                    case ConnectImagePoseFile.FileVersion.V3Point0:
                    case ConnectImagePoseFile.FileVersion.V3Point1:
                        // Rotation and translation are looked up separately, and either one may be
                        // absent.
                        var rotationOperation = imagePoseFileContents.SystemInfo.TransformOperations?.FirstOrDefault(x => x.Operation == ConnectImagePoseFile.RotationOperationID)?.Payload;
                        var translateOperation = imagePoseFileContents.SystemInfo.TransformOperations?.FirstOrDefault(x => x.Operation == ConnectImagePoseFile.TranslateOperationID)?.Payload;

                        // With both present they form one rigid transform. With one, it is either
                        // a rotation with zero translation or a translation from the three-value
                        // overload. With neither, the matrix is left unchanged.
                        if (rotationOperation != null && translateOperation != null)
                        {
                            cameraCalibrationMatrix = cameraCalibrationMatrix.Multiply(Transformations.CreateTransformationMatrix(rotationOperation.QW.Value, rotationOperation.QX.Value, rotationOperation.QY.Value, rotationOperation.QZ.Value,
                                translateOperation.X.Value, translateOperation.Y.Value, translateOperation.Z.Value));
                        }else if (rotationOperation != null)
                        {
                            cameraCalibrationMatrix = cameraCalibrationMatrix.Multiply(Transformations.CreateTransformationMatrix(rotationOperation.QW.Value, rotationOperation.QX.Value, rotationOperation.QY.Value, rotationOperation.QZ.Value,
                                0, 0, 0));
                        }else if (translateOperation != null)
                        {
                            cameraCalibrationMatrix = cameraCalibrationMatrix.Multiply(Transformations.CreateTransformationMatrix(translateOperation.X.Value, translateOperation.Y.Value, translateOperation.Z.Value));

                        }
                        break;
                    // V3Point2 and any other version fail here, as in the calibration switch.
                    default:
                        cameraCalibrationMatrix = null;
                        errorMessage = "Could not recognise the vision file version: " + imagePoseFileContents.Version;
                        return false;
                }
            }
            
            // Success clears errorMessage, so callers can test it together with the return value.
            errorMessage = string.Empty;
            return true;
        }
    }
}
