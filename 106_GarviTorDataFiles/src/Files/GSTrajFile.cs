/*
 * Reads, writes and transforms trajectory files with the GS trajectory extension. A read parses
 * the file through GSTrajTrajectoryPoint into FileContents, and a write sends those points back
 * out. The transform path gives both paths to a GsTrajFileHandler and never loads FileContents.
 */
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.FileHandling;
using GarviTor.Revo.DataProcessing;
using GarviTor.ZEB.TrajFileHandlers;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.DataFiles.Files
{
	public class GSTrajFile : TrajectoryDataFile
	{
		// Data contents of file
		public GSTrajFileContents FileContents { get; private set; }

		public GSTrajFile(string filePath) : base(filePath) { }

		public static bool HasMatchingFileExtension(string filePath)
		{
			return HasMatchingFileExtension(filePath, FileTypeUtilities.GsTrajFileExtension);
		}

		protected override bool ReadDataFile(out string errorMessage)
		{
			// A true return from the parser is not enough: the check below also fails the read
			// when the parser left a non-empty errorMessage.
			if (!GSTrajTrajectoryPoint.CreateFromFile(FilePath, out var trajPoints, out errorMessage))
			{
				return false;
			}

			FileContents = new GSTrajFileContents(trajPoints);

			return string.IsNullOrEmpty(errorMessage) && FileContents != null;
		}

		protected override bool WriteDataFile(out string errorMessage)
		{
			return GSTrajTrajectoryPoint.WriteToFile(FilePath, FileContents.TrajectoryPoints, out errorMessage);
		}

		protected override bool ReadTransformWriteDataFile(string pathToWriteTo, Matrix<double> transformationMatrix, out string errorMessage)
		{
			TxtFileHandler handler = new GsTrajFileHandler();
			return handler.ReadTransformAndWriteTrajectory(FilePath, pathToWriteTo, transformationMatrix, out errorMessage);
		}
	}
}
