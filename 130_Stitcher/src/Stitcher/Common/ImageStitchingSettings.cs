/*
 * Holds the paths and tuning values for a stitching run. The strings start empty rather than null,
 * and ImageSampling starts at 1. The exposures and MaxParallelProcesses stay at zero until they
 * are set.
 */
using GarviTor.ImageProcessing.Stitching;


namespace Stitcher.Common
{
	public class ImageStitchingSettings
	{
		public ImageStitchingSettings()
		{
			CameraCalibrationFileIn = string.Empty;
			VideoTimeFileIn = string.Empty;
			ImagesFolderIn = string.Empty;
			StitchedImagesFolderOut = string.Empty;
			ImageTimeFileOut = string.Empty;
			StitchingParameters = new StitchingParameters();
			ImageSampling = 1;
		}

		public string CameraCalibrationFileIn { get; set; }
		public string VideoTimeFileIn { get; set; }
		public string ImagesFolderIn { get; set; }
		public string StitchedImagesFolderOut { get; set; }
		public string ImageTimeFileOut { get; set; }
		public StitchingParameters StitchingParameters { get; set; }
		public int ImageSampling { get; set; }
		public double ForwardLensExposure { get; set; }
		public double RearwardLensExposure { get; set; }
		public int MaxParallelProcesses { get; set; }
	}
}
