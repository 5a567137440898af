using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Insta.CSWrapper;
using GarviTor.Utilities.FileHandling;

namespace InstaProcessor.Common.FileHandling
{
	/// <summary>
	/// One sync event line: a camera time and a datalogger time in milliseconds, followed by the
	/// name of the camera file the event belongs to.
	/// </summary>
	public class SyncTimestampDataItem
	{
		/// <summary>Initializes a new instance of the <see cref="SyncTimestampDataItem"/> class.</summary>
		/// <param name="fileLine">File line to parse</param>
		public SyncTimestampDataItem(string fileLine)
		{
			if (string.IsNullOrEmpty(fileLine))
			{
				throw new ArgumentException("Empty line in the " + s_FileDescription + ".");
			}

			// Splitting on ':' as well as ',' means a file name that contains a colon or a comma
			// breaks the count of six tokens.
			string[] splitData = fileLine.Split(new[] { ',', ':' }, StringSplitOptions.RemoveEmptyEntries);

			if (splitData.Length != s_NumberOfElements)
			{
				throw new ArgumentException("Incorrect number of elements in the " + s_FileDescription + ".");
			}

			// The three labels sit at the even positions and their values at the odd positions
			// that follow.
			if (!splitData[0].Trim().StartsWith(s_CameraTimestampID) ||
			    !splitData[2].Trim().Equals(s_DataloggerTimestampID) ||
			    !splitData[4].Trim().Equals(s_FileNameID))
			{
				throw new ArgumentException("Incorrect data in the " + s_FileDescription);
			}

			// Both times are stored in seconds, and the camera time must fit in an int.
			CameraTimestampS = int.Parse(splitData[1].Trim()) * s_TimeScalar;
			DataloggerTimestampS = long.Parse(splitData[3].Trim()) * s_TimeScalar;
			FileName = splitData[5].Trim();

			// The file name must also match the pattern expected by GetInfoFromFilePath; if it
			// does not, the whole line is rejected.
			if (!InstaUtilities.GetInfoFromFilePath(FileName, out var fileIndex, out var fileTimestamp, out var fileType, out var errorMessage))
			{
				throw new ArgumentException("Error trying to extract information from filename in the " + s_FileDescription + ": " + errorMessage);
			}

			FileIndex = fileIndex;
			FileDateTimeStamp = fileTimestamp;
			FileType = fileType;
		}

		/// <summary>Raw timestamp describing the capture time for each image</summary>
		public double CameraTimestampS { get; set; }

		/// <summary>Datalogger timestamp of the sync event</summary>
		public double DataloggerTimestampS { get; set; }

		/// <summary>The name of the file this sync event data is associated with</summary>
		public string FileName { get; set; }

		public InstaCameraFileType FileType { get; set; }

		public DateTime FileDateTimeStamp { get; set; }

		public int FileIndex { get; set; }

		private static string s_FileDescription = "sync event timestamp data file";
		private static string s_CameraTimestampID = "CameraTime";
		private static string s_DataloggerTimestampID = "DataloggerTime";
		private static string s_FileNameID = "File";
		private static int s_NumberOfElements = 6;
		private static double s_TimeScalar = 0.001; // ms to S
	}

	public static class SyncEvents
	{
		/// <summary>
		/// Bulk parse of timestamp data
		/// </summary>
		/// <param name="filePath">The file path for the timestamp file</param>
		/// <param name="syncEventDataList">The timestamp data</param>
		/// <param name="errorMessage">A description message for errors found if any</param>
		/// <returns>True if successful</returns>
		public static bool ParseSyncEventsFile(string filePath, out List<SyncTimestampDataItem> syncEventDataList,
			out string errorMessage)
		{
			try
			{
				// Any malformed line, including one whose file name cannot be read, fails the
				// whole parse and leaves the list null.
				syncEventDataList =
					File.ReadAllLines(filePath)
					.Where(x => !string.IsNullOrWhiteSpace(x))
					.Select(x => new SyncTimestampDataItem(x))
					.ToList();

				errorMessage = string.Empty;

				return true;
			}
			catch (Exception e)
			{
				syncEventDataList = null;
				errorMessage = e.Message;
				return false;
			}
		}

		/// <summary>
		/// Checks the first line of the file to see if it has valid synchronization data in it
		/// </summary>
		/// <param name="filePath">The file path for the sync event file</param>
		/// <returns>True if it appears the first line contains synchronization data</returns>
		public static bool HasValidFirstLine(string filePath)
		{
			// see if we can open it and that it has any content first
			if (!FileUtilities.ValidateFileForReading(filePath, "Sync event", out var errorMessage))
			{
				return false;
			}

			try
			{
				// Only the first non-blank line is checked, so later lines may still be malformed.
				var x = File.ReadLines(filePath).Where(x => !string.IsNullOrWhiteSpace(x)).First();

				new SyncTimestampDataItem(x);

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
