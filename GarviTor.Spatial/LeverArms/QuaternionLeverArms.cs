/*
 * Turns a body-frame lever arm by a quaternion and adds it to a position, reporting failure
 * through the return value and error text.
 */
using System.Numerics;

namespace GarviTor.Spatial.LeverArms
{
	public static class QuaternionLeverArms
	{
		/// <summary>
		/// The position of a point held at leverArm (body frame) from position, once the body is
		/// turned by the rotation quaternion.
		/// </summary>
		public static bool RotateAndApplyLeverArms(GeoXYZDataPoint position, GeoXYZDataPoint leverArm, Quaternion rotation, out GeoXYZDataPoint result, out string errorMessage)
		{
			// Scaling by this length lets a non-unit quaternion still act as a pure rotation; a
			// zero or NaN length cannot be scaled.
			double norm = System.Math.Sqrt(rotation.W * (double)rotation.W + rotation.X * (double)rotation.X + rotation.Y * (double)rotation.Y + rotation.Z * (double)rotation.Z);
			if (norm == 0 || double.IsNaN(norm))
			{
				result = null;
				errorMessage = "The rotation quaternion has no length";
				return false;
			}
			double w = rotation.W / norm, x = rotation.X / norm, y = rotation.Y / norm, z = rotation.Z / norm;
			double lx = leverArm.X, ly = leverArm.Y, lz = leverArm.Z;
			// Rows of the unit quaternion's rotation matrix: a 90° turn about z (w = z = 0.7071)
			// takes arm (1, 0, 0) to (0, 1, 0).
			double rx = (1 - 2 * (y * y + z * z)) * lx + 2 * (x * y - z * w) * ly + 2 * (x * z + y * w) * lz;
			double ry = 2 * (x * y + z * w) * lx + (1 - 2 * (x * x + z * z)) * ly + 2 * (y * z - x * w) * lz;
			double rz = 2 * (x * z - y * w) * lx + 2 * (y * z + x * w) * ly + (1 - 2 * (x * x + y * y)) * lz;
			result = new GeoXYZDataPoint(position.X + rx, position.Y + ry, position.Z + rz);
			errorMessage = string.Empty;
			return true;
		}
	}
}
