/*
 * Reads, writes and transforms trajectory text files in the Revo point format. Points parsed by
 * RevoTrajectoryPoint fill FileContents, and a write sends them back out. The transform path runs
 * the plain TxtFileHandler on the two paths without loading FileContents.
 */
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.FileHandling;
using GarviTor.Revo.DataProcessing;
using GarviTor.ZEB.TrajFileHandlers;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.DataFiles.Files
{
	public class RevoTrajFile : TrajectoryDataFile
	{
		// Data contents of file
		public RevoTrajFileContents FileContents { get; private set; }

		public RevoTrajFile(string filePath) : base(filePath) { }

		public static bool HasMatchingFileExtension(string filePath)
		{
			// Matches the generic text extension; the factory tests this before it tests the GS
			// trajectory extension.
			return HasMatchingFileExtension(filePath, FileTypeUtilities.TextFileExtension);
		}

		protected override bool ReadDataFile(out string errorMessage)
		{
			if (!RevoTrajectoryPoint.CreateFromFile(FilePath, out var RevoTrajPoints, out errorMessage))
			{
				return false;
			}

			FileContents = new RevoTrajFileContents(RevoTrajPoints);

			// Fails when the parser returned true but still set an error message.
			return string.IsNullOrEmpty(errorMessage) && FileContents != null;
		}

		protected override bool WriteDataFile(out string errorMessage)
		{
			return RevoTrajectoryPoint.WriteToFile(FilePath, FileContents.TrajectoryPoints, out errorMessage);
		}

		protected override bool ReadTransformWriteDataFile(string pathToWriteTo, Matrix<double> transformationMatrix, out string errorMessage)
		{
			TxtFileHandler handler = new TxtFileHandler();
			return handler.ReadTransformAndWriteTrajectory(FilePath, pathToWriteTo, transformationMatrix, out errorMessage);
		}
	}
}
