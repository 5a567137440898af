using GarviTor.Revo.DataProcessing;

namespace GarviTor.DataFiles.Files
{
	/// <summary>
	/// Holds the parsed trajectory points as they were read, with no copy made.
	/// </summary>
	public class GSTrajFileContents
	{
		// List of trajectory points in readable format
		public GSTrajTrajectoryPoint[] TrajectoryPoints { get; private set; }

		public GSTrajFileContents(GSTrajTrajectoryPoint[] trajectoryPoints)
		{
			TrajectoryPoints = trajectoryPoints;
		}
	}
}
