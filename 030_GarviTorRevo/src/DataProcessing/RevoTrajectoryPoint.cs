using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using GarviTor.Maths.Quaternions;
using GarviTor.Spatial;

namespace GarviTor.Revo.DataProcessing
{
	/// <summary>
	/// One sample of a scanner trajectory text file. Each data line holds, separated by spaces,
	/// tabs or commas: time (Unix seconds), x, y, z (metres) and, where present, the orientation
	/// quaternion q0 q1 q2 q3 (w, x, y, z); any further columns are kept as they are. Lines that
	/// do not start with a number (headers, comments) are skipped.
	/// </summary>
	public class RevoTrajectoryPoint
	{
		private static readonly char[] s_Separators = { ' ', '\t', ',' };

		/// <summary>
		/// Position of the sample in its file, from 0.
		/// </summary>
		public int Index { get; set; }

		public double TimeStamp { get; set; }

		public DateTime Time => DateTime.UnixEpoch.AddTicks((long)Math.Round(TimeStamp * TimeSpan.TicksPerSecond));

		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }

		public double QW { get; set; } = 1;
		public double QX { get; set; }
		public double QY { get; set; }
		public double QZ { get; set; }

		/// <summary>
		/// Columns after the quaternion, as written in the file.
		/// </summary>
		public string[] OtherValues { get; set; } = Array.Empty<string>();

		public bool HasOrientation { get; set; }

		public GeoXYZDataPoint Position => new GeoXYZDataPoint(X, Y, Z);

		/// <summary>
		/// Moves the sample in time, e.g. to close a pause in recording.
		/// </summary>
		public void AdjustTime(TimeSpan shift)
		{
			TimeStamp += shift.TotalSeconds;
		}

		/// <summary>
		/// The heading of the sample's orientation in degrees, from 0 up to 360.
		/// </summary>
		public double Heading0to360()
		{
			QuaternionConversions.RPHFromQuaternions(new Quaternion((float)QX, (float)QY, (float)QZ, (float)QW), out _, out _, out double heading);
			return heading < 0 ? heading + 360 : heading;
		}

		/// <summary>
		/// True when the file exists, has the text file extension and its first data line holds at
		/// least time, x, y and z.
		/// </summary>
		public static bool IsAValidTrajectoryFile(string filePath, out string errorMessage)
		{
			return IsAValidTrajectoryFile(filePath, ".txt", out errorMessage);
		}

		protected static bool IsAValidTrajectoryFile(string filePath, string extension, out string errorMessage)
		{
			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
			{
				errorMessage = $"Trajectory file not found: {filePath}";
				return false;
			}
			if (!string.Equals(Path.GetExtension(filePath), extension, StringComparison.OrdinalIgnoreCase))
			{
				errorMessage = $"A trajectory file must have the {extension} extension: {filePath}";
				return false;
			}
			foreach (var line in File.ReadLines(filePath))
			{
				if (!IsDataLine(line))
					continue;
				if (Parse(line, 0) == null)
				{
					errorMessage = $"The first trajectory line does not hold time, x, y and z: {line}";
					return false;
				}
				errorMessage = string.Empty;
				return true;
			}
			errorMessage = $"No trajectory points in {filePath}";
			return false;
		}

		public static bool CreateFromFile(string filePath, out RevoTrajectoryPoint[] trajectoryPoints, out string errorMessage)
		{
			trajectoryPoints = null;
			var points = new List<RevoTrajectoryPoint>();
			try
			{
				int lineNumber = 0;
				foreach (var line in File.ReadLines(filePath))
				{
					lineNumber++;
					if (!IsDataLine(line))
						continue;
					var point = Parse(line, points.Count);
					if (point == null)
					{
						errorMessage = $"Cannot read trajectory line {lineNumber} of {filePath}: {line}";
						return false;
					}
					points.Add(point);
				}
			}
			catch (Exception e)
			{
				errorMessage = $"Cannot read trajectory file {filePath}: {e.Message}";
				return false;
			}
			if (points.Count == 0)
			{
				errorMessage = $"No trajectory points in {filePath}";
				return false;
			}
			trajectoryPoints = points.ToArray();
			errorMessage = string.Empty;
			return true;
		}

		public static bool ReadTimesAndPositionsFromFile(string filePath, out List<double> times, out List<GeoXYZDataPoint> positions, out string errorMessage)
		{
			times = null;
			positions = null;
			if (!CreateFromFile(filePath, out var points, out errorMessage))
				return false;
			times = points.Select(x => x.TimeStamp).ToList();
			positions = points.Select(x => x.Position).ToList();
			return true;
		}

		/// <summary>
		/// The time of the first sample.
		/// </summary>
		public static bool GetScanStartTime(string filePath, ref double scanStartTime, out string errorMessage)
		{
			if (!CreateFromFile(filePath, out var points, out errorMessage))
				return false;
			scanStartTime = points[0].TimeStamp;
			return true;
		}

		/// <summary>
		/// The time from first to last sample of each trajectory, in seconds.
		/// </summary>
		public static bool GetTrajectoryDurations(IList<IList<RevoTrajectoryPoint>> trajectories, ref IList<double> durations, ref string errorMessage)
		{
			if (trajectories == null || trajectories.Any(x => x == null || x.Count == 0))
			{
				errorMessage = "Every trajectory needs at least one point";
				return false;
			}
			durations = trajectories.Select(x => x.Max(p => p.TimeStamp) - x.Min(p => p.TimeStamp)).ToList();
			return true;
		}

		public static bool WriteToFile(string filePath, RevoTrajectoryPoint[] trajectoryPoints, out string errorMessage)
		{
			return WriteToFile(filePath, null, trajectoryPoints, out errorMessage);
		}

		protected static bool WriteToFile(string filePath, string headerLine, RevoTrajectoryPoint[] trajectoryPoints, out string errorMessage)
		{
			try
			{
				using (var writer = new StreamWriter(filePath))
				{
					if (headerLine != null)
						writer.WriteLine(headerLine);
					foreach (var p in trajectoryPoints)
						writer.WriteLine(p.ToLine());
				}
			}
			catch (Exception e)
			{
				errorMessage = $"Cannot write trajectory file {filePath}: {e.Message}";
				return false;
			}
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// The sample as a data line of the file.
		/// </summary>
		public string ToLine()
		{
			var values = new List<string> { F(TimeStamp), F(X), F(Y), F(Z) };
			if (HasOrientation)
				values.AddRange(new[] { F(QW), F(QX), F(QY), F(QZ) });
			values.AddRange(OtherValues);
			return string.Join(" ", values);
		}

		protected static bool IsDataLine(string line)
		{
			var trimmed = line.TrimStart();
			return trimmed.Length > 0 && (char.IsDigit(trimmed[0]) || trimmed[0] == '-' || trimmed[0] == '+' || trimmed[0] == '.');
		}

		protected static RevoTrajectoryPoint Parse(string line, int index)
		{
			var parts = line.Split(s_Separators, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 4)
				return null;
			var values = new double[8];
			for (int i = 0; i < 4; i++)
			{
				if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
					return null;
			}
			var point = new RevoTrajectoryPoint { Index = index, TimeStamp = values[0], X = values[1], Y = values[2], Z = values[3] };
			bool hasQuaternion = parts.Length >= 8;
			for (int i = 4; hasQuaternion && i < 8; i++)
				hasQuaternion = double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
			if (hasQuaternion)
			{
				point.HasOrientation = true;
				point.QW = values[4];
				point.QX = values[5];
				point.QY = values[6];
				point.QZ = values[7];
			}
			point.OtherValues = parts.Skip(hasQuaternion ? 8 : 4).ToArray();
			return point;
		}

		private static string F(double value) => value.ToString("R", CultureInfo.InvariantCulture);
	}
}
