/*
 * Reads, writes and transforms JSON image pose files, passing FileID with each JsonFileIO call,
 * and writing refuses null contents. The transform path reads the source into this instance's
 * FileContents and multiplies every pose by the matrix into a new contents object that keeps the
 * same MetaData. It then writes that object to the target path and leaves the source file
 * unchanged.
 */
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.FileHandling;
using GarviTor.General.JsonUtilities;
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;
using System.IO;

namespace GarviTor.DataFiles.Files
{
	public class GsVisionFile : TransformableDataFile
	{
		public override string FileID => "gs_vision";

		public ImagePoseFileContents FileContents { get; set; }
		
		public GsVisionFile(string filePath) : base(filePath) { }

		public static bool HasMatchingFileExtension(string filePath)
		{
			return HasMatchingFileExtension(filePath, FileTypeUtilities.GsVisionFileExtension);
		}

		protected override bool ReadDataFile(out string errorMessage)
		{
			FileContents = JsonFileIO<ImagePoseFileContents>.ReadFromFile(FilePath, FileID, out errorMessage);
			return string.IsNullOrEmpty(errorMessage) && FileContents != null;
		}

		protected override bool WriteDataFile(out string errorMessage)
		{
			if (FileContents == null)
			{
				errorMessage = $"Error while writing {FileID} file {FilePath}: No file contents to write.";
				return false;
			}

			return JsonFileIO<ImagePoseFileContents>.WriteToFile(FilePath, FileContents, FileID, out errorMessage);
		}

		protected override bool ReadTransformWriteDataFile(string pathToWriteTo, Matrix<double> transformationMatrix, out string errorMessage)
		{
			FileContents = JsonFileIO<ImagePoseFileContents>.ReadFromFile(FilePath, FileID, out errorMessage);

			if (!string.IsNullOrEmpty(errorMessage))
			{
				return false;
			}

			// A null result with no error message is reported as an empty file instead of being
			// left to fail in the loop below.
			if (FileContents == null)
			{
				errorMessage = $"Error while reading {FileID} file {FilePath}: File is empty.";
				return false;
			}

			// The transformed poses live only in memory until the JsonFileIO write below;
			// outputFile is never read or written through its own methods.
			GsVisionFile outputFile = new GsVisionFile(pathToWriteTo)
			{
				FileContents = new ImagePoseFileContents
				{
					MetaData = FileContents.MetaData,
					ImagePoseData = new List<ImagePose>()
				}
			};

			// Transform image poses and add to output file
			for (int i = 0; i < FileContents.ImagePoseData.Count; i++)
			{
				// Transform image pose
				ImagePose transformedPoint = transformationMatrix * FileContents.ImagePoseData[i];
				// Poses are appended in source order, so index i in the output matches index i in
				// the input.
				outputFile.FileContents.ImagePoseData.Add(transformedPoint);
			}

			if (outputFile.FileContents == null)
			{
				errorMessage = $"Error while writing {FileID} file: No file contents to write.";
				return false;
			}

			if (!JsonFileIO<ImagePoseFileContents>.WriteToFile(pathToWriteTo, outputFile.FileContents, FileID, out errorMessage))
			{
				return false;
			}

			return string.IsNullOrEmpty(errorMessage);
		}
	}
}
