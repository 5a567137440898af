/*
 * Picks the transformable file class for a path by its extension. The tests run in a fixed order
 * and the first match wins, so a path matching two types gets the earlier one. When none match, it
 * returns null and sets errorMessage with the file name and extension.
 */
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.FileHandling;
using System.IO;

namespace GarviTor.DataFiles.Files
{
	public class TransformableFileFactory
	{
		public static TransformableDataFile CreateTransformableDataFile(string filePath, out string errorMessage)
		{
			errorMessage = "";

			if (LaszFile.HasMatchingFileExtension(filePath))
			{
				return new LaszFile(filePath);
			}
			
			if (RevoTrajFile.HasMatchingFileExtension(filePath))
			{
				return new RevoTrajFile(filePath);
			}

			if (GSTrajFile.HasMatchingFileExtension(filePath))
			{
				return new GSTrajFile(filePath);
			}

			if (ControlPointFile.HasMatchingFileExtension(filePath))
			{
				return new ControlPointFile(filePath);
			}

			if (GsRefJsonFile.HasMatchingFileExtension(filePath))
			{
				return new GsRefJsonFile(filePath);
			}

			if (GsVisionFile.HasMatchingFileExtension(filePath))
			{
				return new GsVisionFile(filePath);
			}

			errorMessage = $"Error while processing data file {Path.GetFileName(filePath)}: file has invalid file type {Path.GetExtension(filePath)}";
			return null;
		}
	}
}
