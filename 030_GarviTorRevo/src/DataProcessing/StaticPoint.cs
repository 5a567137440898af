using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using MathNet.Numerics.LinearAlgebra;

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

		/// <summary>
		/// The trajectory speed (m/s) at the point.
		/// </summary>
		public double Velocity { get; set; }

		/// <summary>
		/// The trajectory samples of the stationary period the point stands for.
		/// </summary>
		public int StartIndex { get; set; }
		public int EndIndex { get; set; }

		public StaticPoint(double time, GeoXYZDataPoint xyz, double roll, double pitch, double heading)
		{
			Time = time;
			XYZ = xyz;
			Roll = roll;
			Pitch = pitch;
			Heading = heading;
		}

		/// <summary>
		/// A point of a stationary period; missing angles count as level and facing +X.
		/// </summary>
		public StaticPoint(double x, double y, double z, double? roll, double? pitch, double? heading, double time, double velocity, int startIndex, int endIndex)
			: this(time, new GeoXYZDataPoint(x, y, z), roll ?? 0, pitch ?? 0, heading ?? 0)
		{
			Velocity = velocity;
			StartIndex = startIndex;
			EndIndex = endIndex;
		}

		/// <summary>
		/// The point with its position taken back by the offset (position - offset), as a
		/// coordinate offset is removed.
		/// </summary>
		public StaticPoint TranslatePoint(GeoXYZDataPoint offset)
		{
			return new StaticPoint(X - offset.X, Y - offset.Y, Z - offset.Z, Roll, Pitch, Heading, Time, Velocity, StartIndex, EndIndex);
		}

		/// <summary>
		/// The point with its position moved by a 4x4 homogeneous transformation matrix.
		/// </summary>
		public StaticPoint TransformPoint(Matrix<double> transformationMatrix)
		{
			var position = transformationMatrix * XYZ;
			return new StaticPoint(position.X, position.Y, position.Z, Roll, Pitch, Heading, Time, Velocity, StartIndex, EndIndex);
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

		/// <summary>
		/// The first and last trajectory samples of the period.
		/// </summary>
		public int StartIndex { get; set; }

		public int EndIndex { get; set; }

		public StaticPeriod(double startTime, double endTime)
		{
			StartTime = startTime;
			EndTime = endTime;
		}

		public StaticPeriod(double startTime, double endTime, int startIndex, int endIndex) : this(startTime, endTime)
		{
			StartIndex = startIndex;
			EndIndex = endIndex;
		}
	}
}
