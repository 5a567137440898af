using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GarviTor.Spatial.DataStructures
{
	/// <summary>
	/// A pose that records the order in which its roll, pitch and heading are to be applied.
	/// </summary>
	public class PoseWithOrder : PoseData
	{
		public enum RPHOrder { Standard, HeadingPitchRoll }

		[JsonProperty(PropertyName = "rphOrder")]
		[JsonConverter(typeof(StringEnumConverter))]
		public RPHOrder Order { get; set; }

		public PoseWithOrder() { }

		/// <summary>
		/// A position with no orientation.
		/// </summary>
		public PoseWithOrder(GeoXYZDataPoint position) : base(position.X, position.Y, position.Z) { }

		/// <summary>
		/// A position; with zeroRotation it gets zero angles and the identity quaternion.
		/// </summary>
		public PoseWithOrder(GeoXYZDataPoint position, bool zeroRotation, RPHOrder order) : base(position.X, position.Y, position.Z)
		{
			if (zeroRotation)
			{
				Roll = Pitch = Heading = 0;
				QW = 1;
				QX = QY = QZ = 0;
			}
			Order = order;
		}

		public PoseWithOrder(PoseData pose, RPHOrder order) : base(pose)
		{
			Order = order;
		}

		/// <summary>
		/// Moves and turns this pose by a rigid transformation matrix.
		/// </summary>
		public void TransformBy(Matrix<double> transformationMatrix)
		{
			var transformed = transformationMatrix * (PoseData)this;
			X = transformed.X;
			Y = transformed.Y;
			Z = transformed.Z;
			if (Roll.HasValue || QW.HasValue)
			{
				Roll = transformed.Roll;
				Pitch = transformed.Pitch;
				Heading = transformed.Heading;
				QW = transformed.QW;
				QX = transformed.QX;
				QY = transformed.QY;
				QZ = transformed.QZ;
			}
		}
	}

	/// <summary>
	/// A pose on the trajectory with the time it was taken.
	/// </summary>
	public class PoseWithOrderAndTime : PoseWithOrder
	{
		[JsonProperty(PropertyName = "time")]
		public double Time { get; set; }

		[JsonIgnore]
		public XYZRPHPoint XYZRPH => new XYZRPHPoint(X, Y, Z, Roll ?? 0, Pitch ?? 0, Heading ?? 0);

		public PoseWithOrderAndTime() { }

		/// <summary>
		/// The event's time, position and angles (angles as given, zero when absent).
		/// </summary>
		public PoseWithOrderAndTime(DiagnosticsUserEvent userEvent)
			: base(new PoseData(userEvent.Position.X, userEvent.Position.Y, userEvent.Position.Z,
				userEvent.Roll ?? 0, userEvent.Pitch ?? 0, userEvent.Heading ?? 0, true), RPHOrder.Standard)
		{
			Time = userEvent.Time;
		}
	}
}
