/*
 * Holds a position with an optional orientation, stored both as roll, pitch and heading in degrees
 * and as quaternion components, any of which may be null. The constructors, SetQuaternion, SetRPH
 * and the transform operator keep the two orientation forms in step by converting through the
 * QuaternionFromRPH and RPHFromQuaternion wrappers. ConvertPoseToString and ParseFromString
 * round-trip the pose as comma-separated text. JSON output leaves out any null orientation field.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using GarviTor.Maths.Quaternions;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;

namespace GarviTor.Spatial.DataStructures
{
	/// <summary>
	/// A position with an optional orientation, held both as roll, pitch and heading (degrees,
	/// converted as QuaternionConversions does) and as a unit quaternion. Either form may be
	/// missing (null).
	/// </summary>
	public class PoseData
	{
		[JsonProperty(PropertyName = "x")]
		public double X { get; set; }

		[JsonProperty(PropertyName = "y")]
		public double Y { get; set; }

		[JsonProperty(PropertyName = "z")]
		public double Z { get; set; }

		[JsonProperty(PropertyName = "qw", NullValueHandling = NullValueHandling.Ignore)]
		public double? QW { get; set; }

		[JsonProperty(PropertyName = "qx", NullValueHandling = NullValueHandling.Ignore)]
		public double? QX { get; set; }

		[JsonProperty(PropertyName = "qy", NullValueHandling = NullValueHandling.Ignore)]
		public double? QY { get; set; }

		[JsonProperty(PropertyName = "qz", NullValueHandling = NullValueHandling.Ignore)]
		public double? QZ { get; set; }

		[JsonProperty(PropertyName = "roll", NullValueHandling = NullValueHandling.Ignore)]
		public double? Roll { get; set; }

		[JsonProperty(PropertyName = "pitch", NullValueHandling = NullValueHandling.Ignore)]
		public double? Pitch { get; set; }

		[JsonProperty(PropertyName = "heading", NullValueHandling = NullValueHandling.Ignore)]
		public double? Heading { get; set; }

		public PoseData() { }

		public PoseData(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// Position and angles in degrees; with computeQuaternion the quaternion is derived from them.
		/// </summary>
		public PoseData(double x, double y, double z, double roll, double pitch, double heading, bool computeQuaternion) : this(x, y, z)
		{
			Roll = roll;
			Pitch = pitch;
			Heading = heading;
			// Without computeQuaternion, QW to QZ stay null, so HasQuaternion is false and the
			// transform operator rebuilds the rotation from the angles.
			if (computeQuaternion)
				SetQuaternion(QuaternionFromRPH(roll, pitch, heading));
		}

		/// <summary>
		/// Position and rotation; with computeRPH the angles are derived from the quaternion.
		/// </summary>
		public PoseData(double x, double y, double z, Quaternion rotation, bool computeRPH) : this(x, y, z)
		{
			// The components come from a float Quaternion, so they carry only single precision
			// after widening to double.
			SetQuaternion(rotation);
			// Without computeRPH the angles stay null, and GetHeading then derives the heading
			// from the quaternion.
			if (computeRPH)
				SetRPH(rotation);
		}

		public PoseData(double x, double y, double z, double roll, double pitch, double heading, double qw, double qx, double qy, double qz) : this(x, y, z)
		{
			Roll = roll;
			Pitch = pitch;
			Heading = heading;
			QW = qw;
			QX = qx;
			QY = qy;
			QZ = qz;
		}

		/// <summary>
		/// Every member is a double or a nullable double, so the copy shares no state with the
		/// source.
		/// </summary>
		public PoseData(PoseData pose)
		{
			X = pose.X;
			Y = pose.Y;
			Z = pose.Z;
			Roll = pose.Roll;
			Pitch = pose.Pitch;
			Heading = pose.Heading;
			QW = pose.QW;
			QX = pose.QX;
			QY = pose.QY;
			QZ = pose.QZ;
		}

		public MathNet.Numerics.LinearAlgebra.Vector<double> ToTranslationVector()
		{
			// Fully qualified because System.Numerics, imported for Quaternion, also defines a
			// Vector<T>.
			return MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(new[] { X, Y, Z });
		}

		/// <summary>
		/// The heading in degrees, from the angles or else from the quaternion; false when the pose
		/// has no orientation.
		/// </summary>
		public bool GetHeading(out double heading)
		{
			// A stored heading wins even if the quaternion would give a different one.
			if (Heading.HasValue)
			{
				heading = Heading.Value;
				return true;
			}
			if (HasQuaternion)
			{
				RPHFromQuaternion(GetQuaternion(), out _, out _, out heading);
				return true;
			}
			heading = 0;
			return false;
		}

		/// <summary>
		/// Ten comma separated values x,y,z,roll,pitch,heading,qw,qx,qy,qz; missing values are empty.
		/// </summary>
		public string ConvertPoseToString()
		{
			// The "R" format with the invariant culture lets ParseFromString read back the same
			// values; e.g. a pose at (1,2,3) with no orientation gives "1,2,3,,,,,,,".
			return string.Join(",", new double?[] { X, Y, Z, Roll, Pitch, Heading, QW, QX, QY, QZ }
				.Select(v => v.HasValue ? v.Value.ToString("R", CultureInfo.InvariantCulture) : string.Empty));
		}

		/// <summary>
		/// Reads the text ConvertPoseToString writes (or just x,y,z).
		/// </summary>
		public static PoseData ParseFromString(string poseString)
		{
			var values = poseString.Split(',');
			// Only 3 or 10 fields are accepted; any other count throws before parsing.
			if (values.Length != 3 && values.Length != 10)
				throw new FormatException($"A pose needs 3 or 10 comma separated values: {poseString}");
			// The length check lets a three-value string read indices 3 to 9 as null; an empty x,
			// y or z becomes 0 below, and non-numeric text makes double.Parse throw.
			double? Value(int i) => i < values.Length && !string.IsNullOrWhiteSpace(values[i]) ? double.Parse(values[i], CultureInfo.InvariantCulture) : (double?)null;
			return new PoseData(Value(0) ?? 0, Value(1) ?? 0, Value(2) ?? 0)
			{
				Roll = Value(3), Pitch = Value(4), Heading = Value(5),
				QW = Value(6), QX = Value(7), QY = Value(8), QZ = Value(9)
			};
		}

		/// <summary>
		/// The pose moved and turned by a 4x4 (or 3x4) rigid transformation matrix.
		/// </summary>
		public static PoseData operator *(Matrix<double> transformationMatrix, PoseData pose)
		{
			// Only the first three rows are read, so a 3x4 matrix works; the matrix needs at least
			// four columns.
			var m = transformationMatrix;
			double x = m[0, 0] * pose.X + m[0, 1] * pose.Y + m[0, 2] * pose.Z + m[0, 3];
			double y = m[1, 0] * pose.X + m[1, 1] * pose.Y + m[1, 2] * pose.Z + m[1, 3];
			double z = m[2, 0] * pose.X + m[2, 1] * pose.Y + m[2, 2] * pose.Z + m[2, 3];
			var result = new PoseData(x, y, z);
			// The quaternion is preferred; the angles are used only when all three exist,
			// otherwise the result keeps no orientation.
			Quaternion? rotation = pose.HasQuaternion ? pose.GetQuaternion()
				: pose.Roll.HasValue && pose.Pitch.HasValue && pose.Heading.HasValue ? QuaternionFromRPH(pose.Roll.Value, pose.Pitch.Value, pose.Heading.Value) : (Quaternion?)null;
			if (rotation.HasValue)
			{
				// Matrix4x4 uses the row-vector convention, so the upper-left 3x3 is passed
				// transposed; this assumes it is a pure rotation.
				var matrixRotation = Quaternion.CreateFromRotationMatrix(new Matrix4x4(
					(float)m[0, 0], (float)m[1, 0], (float)m[2, 0], 0,
					(float)m[0, 1], (float)m[1, 1], (float)m[2, 1], 0,
					(float)m[0, 2], (float)m[1, 2], (float)m[2, 2], 0,
					0, 0, 0, 1));
				// Quaternion multiplication applies the pose's own rotation first and the matrix
				// rotation after it. Normalising removes float drift.
				var combined = Quaternion.Normalize(matrixRotation * rotation.Value);
				result.SetQuaternion(combined);
				// Both forms are set, so the result's angles and quaternion agree.
				result.SetRPH(combined);
			}
			return result;
		}

		/// <summary>
		/// All four components must be present; a partial set counts as no quaternion.
		/// </summary>
		[JsonIgnore]
		private bool HasQuaternion => QW.HasValue && QX.HasValue && QY.HasValue && QZ.HasValue;

		/// <summary>
		/// System.Numerics.Quaternion takes x, y, z, w in that order, and casting to float drops
		/// precision.
		/// </summary>
		private Quaternion GetQuaternion() => new Quaternion((float)QX.Value, (float)QY.Value, (float)QZ.Value, (float)QW.Value);

		private void SetQuaternion(Quaternion q)
		{
			QW = q.W;
			QX = q.X;
			QY = q.Y;
			QZ = q.Z;
		}

		private void SetRPH(Quaternion q)
		{
			RPHFromQuaternion(q, out double roll, out double pitch, out double heading);
			Roll = roll;
			Pitch = pitch;
			Heading = heading;
		}

		/// <summary>
		/// This wrapper and RPHFromQuaternion keep every conversion in this class on the
		/// QuaternionConversions angle convention.
		/// </summary>
		internal static Quaternion QuaternionFromRPH(double roll, double pitch, double heading)
		{
			QuaternionConversions.QuaternionFromRPH(roll, pitch, heading, out Quaternion quaternion);
			return quaternion;
		}

		internal static void RPHFromQuaternion(Quaternion q, out double roll, out double pitch, out double heading)
		{
			QuaternionConversions.RPHFromQuaternions(q, out roll, out pitch, out heading);
		}
	}
}
