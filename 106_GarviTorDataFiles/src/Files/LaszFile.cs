/*
 * Handles LAS and LAZ point cloud files through LASZFileReadWrite. A read keeps the laszip header
 * with the full point list in FileContents, and a write sends both back out. The transform path
 * works from the two paths alone and never touches FileContents.
 */
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.FileHandling;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using laszip.net;
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;

namespace GarviTor.DataFiles.Files
{
	public class LaszFile : TransformableDataFile
	{
		public LaszFileContents FileContents { get; set; }

		public override string FileID => "point cloud";

		public LaszFile(string filePath) : base(filePath) { }

		public static bool HasMatchingFileExtension(string filePath)
		{
			// Either extension matches, so one class serves both the uncompressed and the
			// compressed form.
			return HasMatchingFileExtension(filePath, new List<string> { FileTypeUtilities.LASFileExtension, FileTypeUtilities.LAZFileExtension });
		}

		protected override bool ReadDataFile(out string errorMessage)
		{
			if (!LASZFileReadWrite.ReadLASZFile(FilePath, out List<PointCloudPoint> outputPoints, out laszip_header inputFileHeader, out errorMessage))
			{
				return false;
			}

			FileContents = new LaszFileContents(inputFileHeader, outputPoints);

			return string.IsNullOrEmpty(errorMessage) && FileContents != null;
		}

		protected override bool WriteDataFile(out string errorMessage)
		{
			// Needs FileContents set by an earlier read or by the caller; the stored header is
			// written out together with the points.
			return LASZFileReadWrite.WriteLASZFile(FilePath, FileContents.PointCloudFilePoints, FileContents.PointCloudFileHeader, out errorMessage);
		}

		protected override bool ReadTransformWriteDataFile(string pathToWriteTo, Matrix<double> transformationMatrix, out string errorMessage)
		{
			return LASZFileReadWrite.ReadTransformAndWritePointsToLASZFile(FilePath, pathToWriteTo, transformationMatrix, out errorMessage);
		}
	}
}
