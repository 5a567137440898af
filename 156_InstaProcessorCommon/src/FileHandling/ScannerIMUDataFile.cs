using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GarviTor.Utilities.FileHandling;

namespace InstaProcessor.Common.FileHandling
{
	/// <summary>
	/// One line of scanner IMU data: a time, an orientation quaternion (X, Y, Z, W), a velocity and
	/// an acceleration, eleven numbers in all once the labels are removed.
	/// </summary>
	public class DataloggerRawIMUItem
	{
		/// <summary>
		/// timeScalar converts the raw time to seconds; the default of 1 means the raw time is
		/// already in seconds.
		/// </summary>
		public DataloggerRawIMUItem(string fileLine, double timeScalar = 1)
		{
			// Labels are stripped by plain text replacement, so their position in the line does
			// not matter, but any other label text is left in and makes parsing fail.
			string[] parsedData = fileLine
				.Replace("Timestamp:", "")
				.Replace("Orientation:", "")
				.Replace("Velocity:", "")
				.Replace("Acceleration:", "")
				.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

			// Values after the eleventh are ignored.
			if (parsedData.Length < 11)
			{
				throw new ArgumentException("Insufficient elements in the IMU data file row.");
			}

			// Invariant culture keeps '.' as the decimal point whatever the machine's locale,
			// unlike the camera parsers, which use the current culture.
			TimeS = double.Parse(parsedData[0].Trim(), CultureInfo.InvariantCulture) * timeScalar;
			OrientationX = double.Parse(parsedData[1].Trim(), CultureInfo.InvariantCulture);
			OrientationY = double.Parse(parsedData[2].Trim(), CultureInfo.InvariantCulture);
			OrientationZ = double.Parse(parsedData[3].Trim(), CultureInfo.InvariantCulture);
			OrientationW = double.Parse(parsedData[4].Trim(), CultureInfo.InvariantCulture);
			VelocityX = double.Parse(parsedData[5].Trim(), CultureInfo.InvariantCulture);
			VelocityY = double.Parse(parsedData[6].Trim(), CultureInfo.InvariantCulture);
			VelocityZ = double.Parse(parsedData[7].Trim(), CultureInfo.InvariantCulture);
			AccelerationX = double.Parse(parsedData[8].Trim(), CultureInfo.InvariantCulture);
			AccelerationY = double.Parse(parsedData[9].Trim(), CultureInfo.InvariantCulture);
			AccelerationZ = double.Parse(parsedData[10].Trim(), CultureInfo.InvariantCulture);
		}

		// TimeS describes the actual capture time of the data reading.
		public double TimeS { get; set; }

		public double OrientationX { get; set; }
		public double OrientationY { get; set; }
		public double OrientationZ { get; set; }
		public double OrientationW { get; set; }

		public double VelocityX { get; set; }
		public double VelocityY { get; set; }
		public double VelocityZ { get; set; }

		public double AccelerationX { get; set; }
		public double AccelerationY { get; set; }
		public double AccelerationZ { get; set; }
	}

	/// <summary>
	/// Parses raw scanner IMU files, whose times are in microseconds; for example 1500000 becomes
	/// 1.5 s.
	/// </summary>
	public class ScannerIMUDataFile
	{
		/// <summary>
		/// Protected so that subclasses can set a different unit before any parsing takes place.
		/// </summary>
		protected double m_TimeScalar = 1E-6;

		private DataloggerRawIMUItem CreateFromLine(string line)
		{
			return new DataloggerRawIMUItem(line, m_TimeScalar);
		}

		/// <summary>
		/// Bulk parse of imu file to raw values
		/// </summary>
		/// <param name="filePath">The file path for the raw imu file</param>
		/// <param name="imuDataList">The imu data in raw form</param>
		/// <param name="errorMessage">A description message for errors found if any</param>
		/// <returns>True if successful</returns>
		public bool ParseRawImuFile(string filePath, out List<DataloggerRawIMUItem> imuDataList, out string errorMessage)
		{
			try
			{
				imuDataList = File.ReadAllLines(filePath)
					.Where(x => !string.IsNullOrWhiteSpace(x))
					.Select(x => CreateFromLine(x))
					.ToList();

				errorMessage = string.Empty;

				return true;
			}
			catch (Exception e)
			{
				imuDataList = null;
				errorMessage = e.Message;
				return false;
			}
		}


		/// <summary>
		/// Checks the first line of the file to see if it has valid motion data in it
		/// </summary>
		/// <param name="filePath">The file path for the imu file</param>
		/// <returns>True if it appears the first line contains imu data</returns>
		public bool HasValidFirstLine(string filePath)
		{
			// see if we can open it and that it has any content first
			if (!FileUtilities.ValidateFileForReading(filePath, "Scanner IMU", out var errorMessage))
			{
				return false;
			}

			try
			{
				var x = File.ReadLines(filePath).Where(x => !string.IsNullOrWhiteSpace(x)).First();

				CreateFromLine(x);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}

	/// <summary>
	/// For IMU files whose times are already in seconds, so no scaling is applied.
	/// </summary>
	public class ExtractedScannerIMUDataFile : ScannerIMUDataFile
	{
		public ExtractedScannerIMUDataFile()
		{
			m_TimeScalar = 1;
		}
	}
}
