/*
 * Reads and writes .gs-traj trajectory files by reusing RevoTrajectoryPoint's text parsing,
 * copying each parsed sample into this type, and writing the same data lines after a column
 * header.
 */
using System.Linq;

namespace GarviTor.Revo.DataProcessing
{
	/// <summary>
	/// A sample of a .gs-traj trajectory file: the same data lines as the text trajectory, after a
	/// header line naming the columns.
	/// </summary>
	public class GSTrajTrajectoryPoint : RevoTrajectoryPoint
	{
		private const string s_Extension = ".gs-traj";
		/// <summary>
		/// Begins with '#', so IsDataLine skips it when the file is read back.
		/// </summary>
		private const string s_Header = "# time x y z q0 q1 q2 q3";

		/// <summary>
		/// Hides the base check so the file must have the .gs-traj extension rather than .txt.
		/// </summary>
		public static new bool IsAValidTrajectoryFile(string filePath, out string errorMessage)
		{
			return IsAValidTrajectoryFile(filePath, s_Extension, out errorMessage);
		}

		public static bool CreateFromFile(string filePath, out GSTrajTrajectoryPoint[] trajectoryPoints, out string errorMessage)
		{
			trajectoryPoints = null;
			if (!RevoTrajectoryPoint.CreateFromFile(filePath, out var points, out errorMessage))
				return false;
			// The base parser builds base-type samples, so each field is copied into a new
			// GSTrajTrajectoryPoint.
			trajectoryPoints = points.Select(p => new GSTrajTrajectoryPoint
			{
				Index = p.Index, TimeStamp = p.TimeStamp, X = p.X, Y = p.Y, Z = p.Z,
				HasOrientation = p.HasOrientation, QW = p.QW, QX = p.QX, QY = p.QY, QZ = p.QZ, OtherValues = p.OtherValues
			}).ToArray();
			return true;
		}

		public static bool WriteToFile(string filePath, GSTrajTrajectoryPoint[] trajectoryPoints, out string errorMessage)
		{
			return WriteToFile(filePath, s_Header, trajectoryPoints, out errorMessage);
		}
	}
}
