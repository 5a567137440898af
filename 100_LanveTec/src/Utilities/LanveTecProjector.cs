/*
 * Adapts the image projection pipeline so each forward and rearward lens image is first turned by
 * a fixed angle and then projected through the calibration-based projection wrapper. Both
 * pre-balance hooks share one rotation step that writes a "Rotated_" copy into the output folder.
 * The projection overrides pass the calibration path stored at construction to the wrapper. When
 * the wrapper reports failure, they delete the outputs it may have written and count any file that
 * could not be removed. The post-blend exposure adjustment comes straight from the stitching
 * parameters.
 */
using System;
using System.IO;

using GarviTor.General.FileHandling;
using GarviTor.ImageProcessing.Stitching;
using GarviTor.ImageProcessing.Projecting;
using GarviTor.ImageMagick;
using LanveTec.Projection.CSWrapper;

namespace LanveTec.Utilities
{
	public class LanveTecProjector : ImageProjector
	{
		#region Constants

		/// <summary>
		/// Outputs projected for stitching always get this extension, whatever the input's
		/// extension was.
		/// </summary>
		private static readonly string s_FileExtensionForProjectedToStitch = FileTypeUtilities.PNGFileExtension;
		/// <summary>
		/// The same angle is used for forward and rearward inputs alike.
		/// </summary>
		private static readonly double s_RotateAngle = -90;

		#endregion

		#region Members

		/// <summary>
		/// Set once in the constructor and handed to every projection call.
		/// </summary>
		private readonly string m_CalibrationFilePath = null;

		#endregion

		#region Constructor

		public LanveTecProjector(StitchingParameters processingParameters, string calibrationFilePath, Action<string> reporter)
			: base(processingParameters, reporter)
		{
			m_CalibrationFilePath = calibrationFilePath;
		}

		#endregion

		#region ImageProjector overrides

		protected override bool ForwardPreBalanceProcessing(string inputFilePath, string outputFolder, ref int imageFilesThatCouldntBeDeleted, out bool fileToProcessCanBeDeleted, out string outputFilePath, out string errorMessage)
		{
			return PreBalanceProcessing(inputFilePath, outputFolder, ref imageFilesThatCouldntBeDeleted, out fileToProcessCanBeDeleted, out outputFilePath, out errorMessage);
		}

		protected override bool RearwardPreBalanceProcessing(string inputFilePath, string outputFolder, ref int imageFilesThatCouldntBeDeleted, out bool fileToProcessCanBeDeleted, out string outputFilePath, out string errorMessage)
		{
			return PreBalanceProcessing(inputFilePath, outputFolder, ref imageFilesThatCouldntBeDeleted, out fileToProcessCanBeDeleted, out outputFilePath, out errorMessage);
		}

		/// <summary>
		/// The output keeps the input's name and extension, so "a.jpg" in folder "out" becomes
		/// "out/Rotated_a.jpg". The input is reported as deletable whether or not the rotation
		/// succeeded.
		/// </summary>
		private bool PreBalanceProcessing(string inputFilePath, string outputFolder, ref int imageFilesThatCouldntBeDeleted, out bool fileToProcessCanBeDeleted, out string outputFilePath, out string errorMessage)
		{
			outputFilePath = Path.Combine(outputFolder, "Rotated_" + Path.GetFileName(inputFilePath));
			bool wasSuccessful = Rotate.IMRotate(inputFilePath, s_RotateAngle, outputFilePath, m_Reporter, out errorMessage);
			CleanUpAfterProcessing(false, "", outputFilePath, wasSuccessful, ref imageFilesThatCouldntBeDeleted);
			fileToProcessCanBeDeleted = true;
			return wasSuccessful;
		}

		public override bool ProjectPreprocessedPairForStitching(
			string preprocessedForwardFilePath, string preprocessedRearwardFilePath,
			string outputFolder, int stitchedImageHeight,
			ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted,
			out string projectedForwardFilePath, out string projectedRearwardFilePath,
			out string errorMessage)
		{
			// For example, "fwd.jpg" with folder "out" becomes "out/pre_stitch_proj_fwd.png".
			projectedForwardFilePath = Path.ChangeExtension(Path.Combine(outputFolder, "pre_stitch_proj_" + Path.GetFileName(preprocessedForwardFilePath)), s_FileExtensionForProjectedToStitch);
			projectedRearwardFilePath = Path.ChangeExtension(Path.Combine(outputFolder, "pre_stitch_proj_" + Path.GetFileName(preprocessedRearwardFilePath)), s_FileExtensionForProjectedToStitch);

			bool wasSuccessful = ProjectionWrapper.ProjectPair(
				m_CalibrationFilePath,
				preprocessedForwardFilePath, preprocessedRearwardFilePath,
				projectedForwardFilePath, projectedRearwardFilePath, stitchedImageHeight,
				out errorMessage);

			// Both outputs are removed on failure so no half-written pair is left behind; any file
			// that cannot be deleted adds to the counter.
			if (!wasSuccessful)
			{
				DeleteFileIfExists(projectedForwardFilePath, ref imageFilesThatCouldntBeDeleted);
				DeleteFileIfExists(projectedRearwardFilePath, ref imageFilesThatCouldntBeDeleted);
			}

			return wasSuccessful;
		}

		/// <summary>
		/// Only the image-file counter can change here; the script counter is passed through
		/// untouched.
		/// </summary>
		public override bool ProjectPreprocessedForwardToRectangular(string preprocessedForwardFilePath, string projectedForwardFilePath,
			ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted, out string errorMessage)
		{
			bool wasSuccessful = ProjectionWrapper.ProjectFrontLensImage(m_CalibrationFilePath, preprocessedForwardFilePath, projectedForwardFilePath, out errorMessage);

			if (!wasSuccessful)
				DeleteFileIfExists(projectedForwardFilePath, ref imageFilesThatCouldntBeDeleted);

			return wasSuccessful;
		}

		public override bool ProjectPreprocessedRearwardToRectangular(string preprocessedRearwardFilePath, string projectedRearwardFilePath,
			ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted, out string errorMessage)
		{
			bool wasSuccessful = ProjectionWrapper.ProjectRearLensImage(m_CalibrationFilePath, preprocessedRearwardFilePath, projectedRearwardFilePath, out errorMessage);

			if (!wasSuccessful)
				DeleteFileIfExists(projectedRearwardFilePath, ref imageFilesThatCouldntBeDeleted);

			return wasSuccessful;
		}

		/// <summary>
		/// The exposure value from the stitching parameters is returned unchanged.
		/// </summary>
		public override double GetPostBlendExposureAdjustment()
		{
			return m_ProcessingParameters.Exposure;
		}

		#endregion
	}
}
