using GarviTor.Revo.DataProcessing;

namespace GarviTor.ZEB.Trajectory
{
	/// <summary>
	/// Checks on scanner trajectory files (.gs-traj or the Revo/ZEB text trajectory).
	/// </summary>
	public static class TrajectoryFileUtilities
	{
		/// <summary>
		/// True if the file is a trajectory in either format.
		/// </summary>
		public static bool IsAValidTrajectoryFile(string trajectoryFilePath)
		{
			return GSTrajTrajectoryPoint.IsAValidTrajectoryFile(trajectoryFilePath, out _)
				|| RevoTrajectoryPoint.IsAValidTrajectoryFile(trajectoryFilePath, out _);
		}
	}
}
