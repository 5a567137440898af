/*
 * Checks the parameters, the path and whether the calibration file exists, in that order, before
 * any projector is constructed. The first failed check decides the message. Success is the only
 * case that returns an empty error message.
 */
using System.IO;

using GarviTor.General.FileHandling;
using GarviTor.ImageProcessing.Projecting;
using GarviTor.ImageProcessing.Stitching;
using GarviTor.Nona.Projecting;
using GarviTor.Vision.Calibration;
using LanveTec.LensCal.CSWrapper;
using LanveTec.Utilities;

namespace Stitcher.Common.Factories
{
	public static class ProjectorFactory
	{
		/// <summary>
		/// The calibration file extension picks the backend: camera calibration files use Nona,
		/// LanveTec calibration files use LanveTec. Returns null with an error message on any
		/// failure.
		/// </summary>
		public static ImageProjector CreateProjector(StitchingParameters processingParameters, string calibrationFilePath, double forwardLensExposure, double rearwardLensExposure, System.Action<string> reporter, out string errorMessage)
		{
			if (processingParameters == null)
			{
				errorMessage = "No processing parameters defined - cannot create Projector.";
				return null;
			}

			if (calibrationFilePath == null || string.IsNullOrEmpty(calibrationFilePath))
			{
				errorMessage = "No camera calibration file defined - cannot create Projector.";
				return null;
			}

			// Any exception raised while checking the path is turned into an error message instead
			// of escaping the factory.
			try
			{
				if (!File.Exists(calibrationFilePath))
				{
					errorMessage = "Camera calibration file does not exist - cannot create Projector.";
					return null;
				}
			}
			catch
			{
				errorMessage = "Error trying to access camera calibration file - cannot create Projector.";
				return null;
			}

			ImageProjector projector = null;
			// Only the Nona backend receives the lens exposures. For LanveTec calibration files,
			// the exposure arguments are not used.
			if (FileTypeUtilities.HasFileExtension(calibrationFilePath, CameraCalibrationFile.CameraCalFileExtension))
			{
				projector = new NonaProjector(processingParameters, calibrationFilePath, forwardLensExposure, rearwardLensExposure, reporter);
			}
			else if (FileTypeUtilities.HasFileExtension(calibrationFilePath, LanveTecConstants.CalibrationFileExtension))
			{
				projector = new LanveTecProjector(processingParameters, calibrationFilePath, reporter);
			}
			else
			{
				errorMessage = "Camera calibration file extension type not recognised - cannot create Projector.";
				return null;
			}

			// Constructors report calibration problems through the InitialisationError flag rather
			// than by throwing. Checking it here means a caller never receives a projector that
			// failed to initialise.
			if (projector.InitialisationError)
			{
				errorMessage = projector.InitialisationErrorMessage;
				return null;
			}

			errorMessage = "";
			return projector;
		}
	}
}
