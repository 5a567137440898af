/*
 * Projects one forward/rearward raw image pair through a single projector. It caches the
 * preprocessed intermediate of each lens so that stitching and the separate single-lens
 * projections reuse it instead of preparing it again. Each projection method first prepares any
 * missing preprocessed file and records its path and whether it may be deleted. ClearUp deletes
 * only the files flagged as deletable. Counts of undeletable files build up in ref counters owned
 * by the caller.
 */
using System.IO;

using GarviTor.ImageProcessing.Projecting;
using GarviTor.Utilities.FileHandling;
using GarviTor.Vision;

namespace Stitcher.Common
{
	public class ImagePairProjector
	{
		private readonly ImageProjector m_Projector;
		private readonly string m_RawForwardFilePath;
		private readonly string m_RawRearwardFilePath;
		private readonly string m_ProcessingFilesFolder;
		/// <summary>
		/// Null until preparation. File.Exists(null) returns false, so a null path means the file
		/// has not been prepared yet.
		/// </summary>
		private string m_PreprocessedForwardFilePath;
		private bool m_PreprocessedForwardFileCanBeDeleted;
		private string m_PreprocessedRearwardFilePath;
		private bool m_PreprocessedRearwardFileCanBeDeleted;

		/// <summary>
		/// Zero when no projector is set. The value is passed to the stitcher as its exposure
		/// correction after blending.
		/// </summary>
		public double PostBlendExposureAdjustment => m_Projector?.GetPostBlendExposureAdjustment() ?? 0;

		public ImagePairProjector(ImageProjector projector, string rawForwardFilePath, string rawRearwardFilePath, string processingFilesFolder)
		{
			m_Projector = projector;
			m_RawForwardFilePath = rawForwardFilePath;
			m_RawRearwardFilePath = rawRearwardFilePath;
			m_ProcessingFilesFolder = processingFilesFolder;
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so preparation runs only when the cached file is missing.
		/// A second call reuses the files that are already prepared.
		/// </summary>
		public bool ProjectPairForStitching(ref int imageFilesThatCouldntBeDeleted, ref int scriptsThatCouldntBeDeleted, out string projectedForwardFilePath, out string projectedRearwardFilePath, out string errorMessage)
		{
			projectedForwardFilePath = "";
			projectedRearwardFilePath = "";

			// If the preprocessed file hasn't been already created, this will prepare it
			if (!File.Exists(m_PreprocessedForwardFilePath) && !m_Projector.PrepareForwardForProjection(m_RawForwardFilePath, m_ProcessingFilesFolder, ref imageFilesThatCouldntBeDeleted, out m_PreprocessedForwardFileCanBeDeleted, out m_PreprocessedForwardFilePath, out errorMessage))
			{
				return false;
			}
			// Reached only after the forward side is ready. If this step fails, the forward
			// preprocessed file stays recorded for a later call or ClearUp.
			if (!File.Exists(m_PreprocessedRearwardFilePath) && !m_Projector.PrepareRearwardForProjection(m_RawRearwardFilePath, m_ProcessingFilesFolder, ref imageFilesThatCouldntBeDeleted, out m_PreprocessedRearwardFileCanBeDeleted, out m_PreprocessedRearwardFilePath, out errorMessage))
			{
				return false;
			}

			// Both halves are projected to the fixed stitched-image height from the vision
			// constants.
			return m_Projector.ProjectPreprocessedPairForStitching(m_PreprocessedForwardFilePath, m_PreprocessedRearwardFilePath, m_ProcessingFilesFolder, VisionSystemConstants.StitchedImageHeightInPixels, ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out projectedForwardFilePath, out projectedRearwardFilePath, out errorMessage);
		}

		/// <summary>
		/// Uses the same cache check, so calling this after ProjectPairForStitching reuses the
		/// forward preprocessed file.
		/// </summary>
		public bool ProjectForwardImage(string projectedForwardFilePath, ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted, out string errorMessage)
		{
			// If preprocessed file hasn't been already created, this will prepare it
			if (!File.Exists(m_PreprocessedForwardFilePath) && !m_Projector.PrepareForwardForProjection(m_RawForwardFilePath, m_ProcessingFilesFolder, ref imageFilesThatCouldntBeDeleted, out m_PreprocessedForwardFileCanBeDeleted, out m_PreprocessedForwardFilePath, out errorMessage))
			{
				return false;
			}

			return m_Projector.ProjectPreprocessedForwardToRectangular(m_PreprocessedForwardFilePath, projectedForwardFilePath, ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage);
		}

		public bool ProjectRearwardImage(string projectedRearwardFilePath, ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted, out string errorMessage)
		{
			// If preprocessed file hasn't been already created, this will prepare it
			if (!File.Exists(m_PreprocessedRearwardFilePath) && !m_Projector.PrepareRearwardForProjection(m_RawRearwardFilePath, m_ProcessingFilesFolder, ref imageFilesThatCouldntBeDeleted, out m_PreprocessedRearwardFileCanBeDeleted, out m_PreprocessedRearwardFilePath, out errorMessage))
			{
				return false;
			}

			return m_Projector.ProjectPreprocessedRearwardToRectangular(m_PreprocessedRearwardFilePath, projectedRearwardFilePath, ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage);
		}

		/// <summary>
		/// A side that was never prepared keeps its false flag, so nothing is deleted for it.
		/// </summary>
		public void ClearUp()
		{
			if (m_PreprocessedForwardFileCanBeDeleted)
			{
				FileUtilities.CrossPlatformDeleteFileIfExists(m_PreprocessedForwardFilePath);
			}
			if (m_PreprocessedRearwardFileCanBeDeleted)
			{
				FileUtilities.CrossPlatformDeleteFileIfExists(m_PreprocessedRearwardFilePath);
			}
		}
	}
}
