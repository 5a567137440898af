using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Utilities.FileHandling;

namespace InstaProcessor.Common.FileHandling
{
	/// <summary>
	/// One line of camera gyro data with labelled fields, where each three-value group carries its
	/// label only on its first value.
	/// </summary>
	public class CameraGyroDataItem
	{
		private const char s_CategoryDelimiter = ':';
		private const char s_ElementDelimiter = ',';
		private const int s_MinimumNumberOfElements = 8;

		public long RawTimestamp { get; set; }
		public long DataloggerTimestampMS { get; set; }
		public double DataloggerTimestampS { get; set; }
		public double[] Acceleration { get; set; }
		public double[] Rotation { get; set; }
		public double HeadingVelocity
		{
			get
			{
				// NaN signals a missing reading, so callers need to test for it rather than
				// compare against zero.
				if (Rotation == null ||
				    Rotation.Length < 1)
				{
					return Double.NaN;
				}

				return Rotation[0];
			}
		}

		public CameraGyroDataItem(string fileLine)
		{
			//	Timestamp:11617791995927396831,Datalogger_Timestamp:92733,Acceleration:0.0647288,0.125813,0.008932955,Rotation:0.0266236,-0.00174812,-0.000931137

			string[] parsedLine = fileLine.Split(s_ElementDelimiter);

			// Extra trailing values are allowed and ignored; only fewer than eight values is
			// rejected.
			if (parsedLine.Length < s_MinimumNumberOfElements)
			{
				throw new ArgumentException("Too few values in line of camera gyro data.");
			}


			// The value sits after the first ':' of each labelled token, and a token without a ':'
			// throws IndexOutOfRangeException.
			string rawTimestampText = parsedLine[0].Split(s_CategoryDelimiter)[1].Trim();
			// Raw camera timestamps can use the full unsigned 64-bit range, so they are kept as the same bits.
			RawTimestamp = Int64.TryParse(rawTimestampText, out long rawTimestamp)
				? rawTimestamp
				: unchecked((long)UInt64.Parse(rawTimestampText));
			DataloggerTimestampMS = Int64.Parse(parsedLine[1].Split(s_CategoryDelimiter)[1].Trim());
			// For example, 92733 ms gives 92.733 s.
			DataloggerTimestampS = DataloggerTimestampMS * 0.001;
			// Only the first value of each group carries a label, so the other two values are
			// parsed as they stand.
			Acceleration = new double[]
			{
				Double.Parse(parsedLine[2].Split(s_CategoryDelimiter)[1].Trim()),
				Double.Parse(parsedLine[3].Trim()),
				Double.Parse(parsedLine[4].Trim()),
			};

			Rotation = new double[]
			{
				Double.Parse(parsedLine[5].Split(s_CategoryDelimiter)[1].Trim()),
				Double.Parse(parsedLine[6].Trim()),
				Double.Parse(parsedLine[7].Trim()),
			};
		}
	}

	public static class Insta360GyroDataFile
	{
		public static bool ParseGyroDataFile(string filePath, out List<CameraGyroDataItem> gyroData,
			out string errorMessage)
		{
			gyroData = null;

			if (!FileUtilities.ValidateFileForReading(filePath, "Camera gyro", out errorMessage))
			{
				return false;
			}

			try
			{
				// Sometimes there are duplicate timestamps and data points, preventing us from finding the camera center
				// So get one item (the first) per timestamp
				gyroData = File.ReadAllLines(filePath)
					.Where(x => !string.IsNullOrWhiteSpace(x))
					.Select(x => new CameraGyroDataItem(x))
					.GroupBy(x => x.DataloggerTimestampMS)
					.Select(x => x.First())
					.ToList();

				errorMessage = string.Empty;

				return true;
			}
			catch (Exception e)
			{
				errorMessage = "Error trying to parse camera gyro file: " + e.Message;
				return false;
			}
		}

		/// <summary>
		/// Checks the first line of the file to see if it has valid motion data in it
		/// </summary>
		/// <param name="filePath">The file path for the camera gyro file</param>
		/// <returns>True if it appears the first line contains camera gyro data</returns>
		public static bool HasValidFirstLine(string filePath)
		{
			// see if we can open it and that it has any content first
			if (!FileUtilities.ValidateFileForReading(filePath, "Camera gyro", out var errorMessage))
			{
				return false;
			}

			try
			{
				var x = File.ReadLines(filePath).Where(x => !string.IsNullOrWhiteSpace(x)).First();

				new CameraGyroDataItem(x);

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
