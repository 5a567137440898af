/*
 * Holds lens-calibration and scan file extensions, image extensions, and a file-dialog filter
 * built from the calibration extension.
 */
using System.Collections.Generic;

using GarviTor.General.FileHandling;

namespace LanveTec.LensCal.CSWrapper
{
	public static class LanveTecConstants
	{
		public static string CalibrationFileExtension { get; } = "pcn";
		public static string ScanFileExtension { get; } = "fls";

		#region Consts

		/// <summary>
		/// A new list is built on every read, so callers may change it; entries carry a leading
		/// dot.
		/// </summary>
		public static List<string> ImageFileExtensionsLower => new List<string>(){ ".jpg", ".png" };
		public static string CalibrationFileFilter { get; } = FileTypeUtilities.FilterFromExtension(CalibrationFileExtension);

		#endregion
	}
}
