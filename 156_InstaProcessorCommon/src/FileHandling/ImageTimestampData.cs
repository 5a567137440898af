using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InstaProcessor.Common.FileHandling
{
	/// <summary>
	/// One line of the raw image timestamp file: a camera time and a datalogger time, both given in
	/// milliseconds and stored here in seconds.
	/// </summary>
	public class ImageTimestampDataItem
	{
		/// <summary>Initializes a new instance of the <see cref="ImageTimestampDataItem"/> class.</summary>
		/// <param name="fileLine">File line to parse</param>
		public ImageTimestampDataItem(string fileLine)
		{
			if (string.IsNullOrEmpty(fileLine))
			{
				throw new ArgumentException("Empty line in the " + s_FileDescription + ".");
			}

			// Splitting on both ',' and ':' turns "ID:value,ID:value" into exactly four tokens, so
			// a value containing either character fails the count check.
			string[] splitData = fileLine.Split(new[] { ',', ':' }, StringSplitOptions.RemoveEmptyEntries);

			if (splitData.Length != s_NumberOfElements)
			{
				throw new ArgumentException("Insufficient elements in the " + s_FileDescription + ".");
			}

			// The first label only has to start with the expected text, but the second must match
			// exactly after trimming.
			if (!splitData[0].Trim().StartsWith(s_RawTimestampID) ||
				!splitData[2].Trim().Equals(s_DataloggerTimestampID))
			{
				throw new ArgumentException("Incorrect data in the " + s_FileDescription);
			}

			// The camera value must fit in an int or this throws; for example 92733 ms becomes
			// 92.733 s.
			CameraTimestampS = int.Parse(splitData[1].Trim()) * s_TimeScalar;
			DataloggerTimestampS = long.Parse(splitData[3].Trim()) * s_TimeScalar;
		}

		/// <summary>Raw timestamp describing the capture time for each image</summary>
		public double CameraTimestampS { get; set; }

		/// <summary>Time when the logger detected a possible falling edge event</summary>
		public double DataloggerTimestampS { get; set; }

		private const string s_FileDescription = "raw image timestamp data file";
		private const string s_RawTimestampID = "Raw timestamp";
		private const string s_DataloggerTimestampID = "Datalogger timestamp";
		private const int s_NumberOfElements = 4;
		private const double s_TimeScalar = 0.001; // ms to S
	}

	public class ImageTimestampDataFile
	{
		/// <summary>
		/// Bulk parse of imageTimestamp file
		/// </summary>
		/// <param name="filePath">The file path for the image timestamp file</param>
		/// <param name="imageTimestampDataList">The image timestamp data</param>
		/// <param name="errorMessage">A description message for errors found if any</param>
		/// <returns>True if successful</returns>
		public static bool ParseImageTimestampFile(string filePath, out List<ImageTimestampDataItem> imageTimestampDataList,
			out string errorMessage)
		{
			try
			{
				// A single bad line throws and fails the whole file, leaving the list null rather
				// than partly filled.
				imageTimestampDataList = File.ReadAllLines(filePath)
					.Where(x => !string.IsNullOrWhiteSpace(x))
					.Select(x => new ImageTimestampDataItem(x))
					.ToList();

				errorMessage = string.Empty;

				return true;
			}
			catch (Exception e)
			{
				imageTimestampDataList = null;
				errorMessage = e.Message;
				return false;
			}
		}

		/// <summary>
		/// Checks the first line of the file to see if it has valid synchronization data in it
		/// </summary>
		/// <param name="filePath">The file path for the image timestamp file</param>
		/// <returns>True if it appears the first line contains synchronization data</returns>
		public static bool HasValidFirstLine(string filePath)
		{
			// see if we can open it and that it has any content first
			if (!GarviTor.Utilities.FileHandling.FileUtilities.ValidateFileForReading(filePath, "Image timestamp", out var errorMessage))
			{
				return false;
			}

			try
			{
				// First() throws on a file that has only blank lines, and the catch turns that
				// into false.
				var x = File.ReadLines(filePath).Where(x => !string.IsNullOrWhiteSpace(x)).First();

				new ImageTimestampDataItem(x);

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
