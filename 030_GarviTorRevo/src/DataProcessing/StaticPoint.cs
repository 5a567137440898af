using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.Revo.DataProcessing
{
	/// <summary>
	/// A position where the scanner stood still, with its time and orientation (degrees).
	/// </summary>
	public class StaticPoint
	{
		public double Time { get; set; }

		public GeoXYZDataPoint XYZ { get; set; }

		public double X => XYZ.X;
		public double Y => XYZ.Y;
		public double Z => XYZ.Z;

		public double Roll { get; set; }
		public double Pitch { get; set; }
		public double Heading { get; set; }

		public StaticPoint(double time, GeoXYZDataPoint xyz, double roll, double pitch, double heading)
		{
			Time = time;
			XYZ = xyz;
			Roll = roll;
			Pitch = pitch;
			Heading = heading;
		}

		/// <summary>
		/// The position and orientation as a pose with its quaternion.
		/// </summary>
		public PoseData ConvertToPoseData()
		{
			return new PoseData(X, Y, Z, Roll, Pitch, Heading, true);
		}
	}

	/// <summary>
	/// A span of trajectory time (Unix seconds) during which the scanner stood still.
	/// </summary>
	public class StaticPeriod
	{
		public double StartTime { get; set; }

		public double EndTime { get; set; }

		public StaticPeriod(double startTime, double endTime)
		{
			StartTime = startTime;
			EndTime = endTime;
		}
	}
}
