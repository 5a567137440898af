/*
 * Builds the blending stitcher for the requested type. Only Enblend is handled, and it is
 * discarded if its resource check fails. Any failure returns null with a message, and the first
 * overload passes no reporter.
 */
using GarviTor.Enblend;
using GarviTor.ImageProcessing.Stitching;

namespace Stitcher.Common.Factories
{
	public static class StitcherFactory
	{
		public static IImageStitcher CreateStitcher(StitchingParameters.BlendingType stitcherType, out string errorMessage)
		{
			return CreateStitcher(stitcherType, null, out errorMessage);
		}

		public static IImageStitcher CreateStitcher(StitchingParameters.BlendingType stitcherType, System.Action<string> reporter, out string errorMessage)
		{
			IImageStitcher stitcher = null;

			switch (stitcherType)
			{
				case StitchingParameters.BlendingType.Enblend:
					stitcher = new EnblendStitcher(reporter);
					if (!stitcher.CheckResources(out errorMessage))
					{
						stitcher = null;
					}
					break;
				default:
					errorMessage = "Selected stitching method not recognised.";
					break;
			}

			return stitcher;
		}
	
	}
}
