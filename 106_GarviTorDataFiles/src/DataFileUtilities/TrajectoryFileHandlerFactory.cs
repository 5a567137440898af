using GarviTor.DataFiles.Files;
using GarviTor.Revo.DataProcessing;

namespace GarviTor.DataFiles.DataFileUtilities
{
    public static class TrajectoryFileHandlerFactory
    {
        /// <summary>
        /// Returns a TrajectoryFileHandler object containing the file to read, when the file is either a GSTraj file
        /// or a RevoTraj file
        /// </summary>
        /// <param name="trajectoryFilePath">The trajectory file to determine the format for</param>
        /// <param name="trajectoryFile">The file object containing the trajectory file if it is relevant</param>
        /// <param name="errorMessage">Description of failure reason</param>
        /// <returns>Whether the file can be constructed based on the file name provided</returns>
        public static bool ConstructHandler(string trajectoryFilePath, out TrajectoryDataFile trajectoryFile, out string errorMessage)
        {
            // GSTraj is checked first, so a path valid for both formats gets a GSTraj handler. The
            // Revo check overwrites the GSTraj error message.
            if (GSTrajTrajectoryPoint.IsAValidTrajectoryFile(trajectoryFilePath, out errorMessage))
                trajectoryFile = new GSTrajFile(trajectoryFilePath);
            else if (RevoTrajectoryPoint.IsAValidTrajectoryFile(trajectoryFilePath, out errorMessage))
                trajectoryFile = new RevoTrajFile(trajectoryFilePath);
            else
            {
                trajectoryFile = null;
                // The specific messages from both checks are replaced by this generic one.
                errorMessage = "Invalid trajectory file";
                return false;
            }

            return true;
        }
    }
}
