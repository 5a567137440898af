using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using GarviTor.Maths.Quaternions;
using GarviTor.Spatial;

namespace GarviTor.Revo.DataProcessing
{
	/// <summary>
	/// A trajectory sample with its orientation as roll, pitch and heading in degrees, converted
	/// from the file's quaternion.
	/// </summary>
	public class RevoTrajectoryRPHPoint
	{
		public double TimeStamp { get; set; }
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
		public double Roll { get; set; }
		public double Pitch { get; set; }
		public double Heading { get; set; }
		// The file's orientation quaternion, from which roll, pitch and heading are taken.
		public double QW { get; set; } = 1;
		public double QX { get; set; }
		public double QY { get; set; }
		public double QZ { get; set; }

		/// <summary>
		/// The fixed tilt about Y of the scanner head on Horizon-based systems (M1, Insta X3),
		/// in degrees, recorded as the robot rotation of their image pose files.
		/// </summary>
		public const double HorizonRotationAroundYDegrees = 90;

		/// <summary>
		/// Moves the sample by the translation, in place.
		/// </summary>
		public void Translate(GeoXYZDataPoint translation)
		{
			X += translation.X;
			Y += translation.Y;
			Z += translation.Z;
		}

		/// <summary>
		/// The trajectory of a scanner of the given type; all types write the same trajectory
		/// file, so the type chooses nothing here.
		/// </summary>
		public static bool CreateFromFile(GarviTor.Types.ScannerType scannerType, string filePath, out RevoTrajectoryRPHPoint[] trajectoryPoints, out string errorMessage)
			=> CreateFromFile(filePath, out trajectoryPoints, out errorMessage);

		public static bool CreateFromFile(string filePath, out RevoTrajectoryRPHPoint[] trajectoryPoints, out string errorMessage)
		{
			trajectoryPoints = null;
			if (!RevoTrajectoryPoint.CreateFromFile(filePath, out var points, out errorMessage))
				return false;
			if (points.Any(p => !p.HasOrientation))
			{
				errorMessage = $"The trajectory file has no orientation for every point: {filePath}";
				return false;
			}
			trajectoryPoints = points.Select(p =>
			{
				QuaternionConversions.RPHFromQuaternions(new Quaternion((float)p.QX, (float)p.QY, (float)p.QZ, (float)p.QW), out double roll, out double pitch, out double heading);
				return new RevoTrajectoryRPHPoint { TimeStamp = p.TimeStamp, X = p.X, Y = p.Y, Z = p.Z, Roll = roll, Pitch = pitch, Heading = heading, QW = p.QW, QX = p.QX, QY = p.QY, QZ = p.QZ };
			}).ToArray();
			return true;
		}

		public static bool ReadTimeAndPoseFromFile(string filePath, out List<double> times, out List<XYZRPHPoint> poses, out string errorMessage)
		{
			times = null;
			poses = null;
			if (!CreateFromFile(filePath, out var points, out errorMessage))
				return false;
			times = points.Select(x => x.TimeStamp).ToList();
			poses = points.Select(x => new XYZRPHPoint(x.X, x.Y, x.Z, x.Roll, x.Pitch, x.Heading)).ToList();
			return true;
		}

		/// <summary>
		/// The change of heading from each sample to the next (one fewer than the headings),
		/// in degrees, taken the short way round.
		/// </summary>
		public static bool CreateDeltaHeading(double[] headings, out double[] deltaHeadings, ref string errorMessage)
		{
			deltaHeadings = null;
			if (headings == null || headings.Length < 2)
			{
				errorMessage = "At least two headings are needed for heading changes.";
				return false;
			}
			deltaHeadings = new double[headings.Length - 1];
			for (int i = 0; i < deltaHeadings.Length; i++)
			{
				double delta = (headings[i + 1] - headings[i]) % 360;
				if (delta > 180) delta -= 360;
				if (delta <= -180) delta += 360;
				deltaHeadings[i] = delta;
			}
			return true;
		}
	}
}
