using GarviTor.Revo.DataProcessing;

namespace GarviTor.DataFiles.Files
{
	/// <summary>
	/// Holds the parsed points as they were read, with no copy made.
	/// </summary>
	public class RevoTrajFileContents
	{
		// List of trajectory points in readable format
		public RevoTrajectoryPoint[] TrajectoryPoints { get; private set; }

		public RevoTrajFileContents(RevoTrajectoryPoint[] trajectoryPoints)
		{
			TrajectoryPoints = trajectoryPoints;
		}
	}
}
