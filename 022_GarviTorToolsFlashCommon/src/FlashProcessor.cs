/*
 * Base for flash processors: Run checks that the input cloud, and the full cloud if one is set,
 * can be read, creates the output folder, and then hands over to the subclass's Process.
 */
namespace GarviTor.Tools.Flash.Common
{
	using GarviTor.General.Logging;

	using GarviTor.Utilities.FileHandling;

	public abstract class FlashProcessor
	{
		protected readonly FlashProcessorSettings m_FlashProcessorSettings;
		protected readonly Logger m_Logger;
	
		protected readonly int m_Resolution;

		public FlashProcessor(FlashProcessorSettings flashProcessorSettings, Logger logger)
		{
			m_FlashProcessorSettings = flashProcessorSettings;
			m_Logger = logger;
			// Integer division halves the width first; for example, 1024 gives 1024 × 512 =
			// 524288, and an odd 1025 gives 1025 × 512.
			m_Resolution = m_FlashProcessorSettings.WidthResolution * (m_FlashProcessorSettings.WidthResolution / 2);
		}

		public bool Run(out string errorMessage)
		{
			if (!FileUtilities.ValidateFileForReading(m_FlashProcessorSettings.PointCloudFileInPath, "input point cloud", out errorMessage))
			{
				return false;
			}

			if (!string.IsNullOrEmpty(m_FlashProcessorSettings.FullPointCloudFileInPath))
			{
				if (!FileUtilities.ValidateFileForReading(m_FlashProcessorSettings.FullPointCloudFileInPath, "full input point cloud", out errorMessage))
				{
					return false;
				}
			}

			if (!FolderUtilities.CreateFolderForFile(m_FlashProcessorSettings.PointCloudFileOutPath, "FLASH point cloud", out errorMessage))
			{
				return false;
			}

			return Process(out errorMessage);
		}

		protected abstract bool Process(out string errorMessage);
	}
}
