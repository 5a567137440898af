/*
 * Reads and writes a JSON transform record holding a dataset name and a matrix. The three-argument
 * constructor fills FileContents directly, so a write can follow without a read. With the
 * path-only constructor, a write fails until contents are set.
 */
using GarviTor.General.JsonUtilities;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.DataFiles.Files
{
	public class TransformFile : Abstracts.DataFile
	{
		public TransformFileContents FileContents { get; set; }

		public override string FileID => "transform";

		public TransformFile(string filePath) : base(filePath) { }

		public TransformFile(string filePath, string datasetName, Matrix<double> transformation) : base(filePath)
		{
			FileContents = new TransformFileContents(datasetName, transformation);
		}

		protected override bool ReadDataFile(out string errorMessage)
		{
			FileContents = JsonFileIO<TransformFileContents>.ReadFromFile(FilePath, FileID, out errorMessage);
			// Fails on either an error message or a null result.
			return string.IsNullOrEmpty(errorMessage) && FileContents != null;
		}

		protected override bool WriteDataFile(out string errorMessage)
		{
			if (FileContents == null)
			{
				errorMessage = $"Error while writing {FileID} file {FilePath}: No file contents to write.";
				return false;
			}

			return JsonFileIO<TransformFileContents>.WriteToFile(FilePath, FileContents, FileID, out errorMessage);
		}
	}
}
