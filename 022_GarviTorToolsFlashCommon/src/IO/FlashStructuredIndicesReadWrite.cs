/*
 * Saves and restores per-point row and column indices, plus RGB for some points, through a
 * temporary binary file. The layout is a 32-bit count followed by that many entries, each a 32-bit
 * row and column. Entries written after the valid ones also carry three unsigned 16-bit colour
 * channels. WriteTemporaryStructuredIndices produces the file, and
 * ConsumeTemporaryStructuredIndices later reads it into a PointCloudData and deletes it. Both
 * sides rely on the reader's existing XValues length equalling the number of valid entries
 * written.
 */
using GarviTor.General;
using GarviTor.General.Extensions;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using System.IO;
using System.Text;

namespace GarviTor.Tools.Flash.Common.IO;

public static class FlashStructuredIndicesReadWrite
{
    /// <summary>
    /// The first XValues.Length entries, a count captured before resizing, are read as index pairs
    /// only, and the rest also fill RGB. With 100 existing points and a count of 130, entries 0 to
    /// 99 set indices and entries 100 to 129 also set colours. On any exception the index arrays
    /// are dropped and the point arrays are resized back to their original length.
    /// </summary>
    private static bool ModifyPointDataWithStructuredIndicesFile<T>(string fileName, ref T modify, out string errorMessage) where T : PointCloudData
    {
        var prefix = "Temporary static structured indices file read error";
        var firstValidPointIndex = modify.XValues.Length;
            
        if (File.Exists(fileName))
        {
            try
            {
                using var openedFileStream = File.Open(fileName, FileMode.Open, FileAccess.Read);
                using var binaryReader = new BinaryReader(openedFileStream, Encoding.UTF8, false);
                    
                // The count sets the final size of every array, existing points included.
                var combinedArraysSize = binaryReader.ReadInt32();
                modify.ResizeArrays(combinedArraysSize);

                modify.RowIndices = new int[combinedArraysSize];
                modify.ColumnIndices = new int[combinedArraysSize];

                int currentArrayIndex = 0;

                // Zip increment fast lane
                for (; currentArrayIndex < firstValidPointIndex; currentArrayIndex++)
                {
                    modify.RowIndices[currentArrayIndex] = binaryReader.ReadInt32();
                    modify.ColumnIndices[currentArrayIndex] = binaryReader.ReadInt32();
                }

                // Zip increment slower lane
                for (; currentArrayIndex < combinedArraysSize; currentArrayIndex++)
                {
                    modify.RowIndices[currentArrayIndex] = binaryReader.ReadInt32();
                    modify.ColumnIndices[currentArrayIndex] = binaryReader.ReadInt32();
                    modify.RGB[currentArrayIndex] = new[] { binaryReader.ReadUInt16(), binaryReader.ReadUInt16(), binaryReader.ReadUInt16() };
                }
            }
            catch (Exception ex)
            {
                modify.RowIndices = null;
                modify.ColumnIndices = null;
                modify.ResizeArrays(firstValidPointIndex);
                    
                errorMessage = $"{prefix}: {ex.Message}{Environment.NewLine}{Environment.NewLine}{ex.StackTrace}";
                return false;
            }
        }
        else
        {
            errorMessage = prefix + ": File could not be found " + fileName;
            return false;
        }

        errorMessage = string.Empty;
        return true;
    }

    /// <summary>
    ///     Reads the temporary data from the temporary structured indices file, appending it to
    ///     the <paramref name="dataToModify"></paramref> arrays, before deleting the temporary file
    /// </summary>
    public static bool ConsumeTemporaryStructuredIndices<T>(Logger logger, string fileName, ref T dataToModify, out string errorMessage) where T : PointCloudData
    {
        var prefix = "Temporary static structured indices file read error";
        if (!ModifyPointDataWithStructuredIndicesFile(fileName, ref dataToModify, out errorMessage))
            return false;

        // A failed delete is only logged as a warning; the call still succeeds and the file stays
        // on disk.
        try
        {
            File.Delete(fileName);
        }
        catch (Exception ex)
        {
            logger.Warning($"{prefix}: Could not delete temporary file {fileName}, {ex.Message}");
        }

        errorMessage = string.Empty;
        return true;
    }

    /// <summary>
    /// Writes the valid entries in validPointIndices order, then the invalid ones with their
    /// colours, and FileMode.Create replaces any earlier file of the same name. The header is
    /// RowIndices.Length and the reader reads exactly that many entries, so it must equal
    /// countOfValidPointIndices plus countOfInvalidPointIndices.
    /// </summary>
    public static bool WriteTemporaryStructuredIndices(string baseFileName, PointCloudData pointCloudData, int[] validPointIndices, int countOfValidPointIndices, int[] invalidPointIndices, int countOfInvalidPointIndices, out string outputFilename, out string errorMessage)
    {
        outputFilename = TemporaryStructureIndicesFileName(baseFileName);

        try
        {
            using var openedFileStream = File.Open(outputFilename, FileMode.Create);
            using var binaryWriter = new BinaryWriter(openedFileStream, Encoding.UTF8, false);
                
            binaryWriter.Write(pointCloudData.RowIndices.Length);

            for (var currentValidIndex = 0; currentValidIndex < countOfValidPointIndices; currentValidIndex++)
            {
                binaryWriter.Write(pointCloudData.RowIndices[validPointIndices[currentValidIndex]]);
                binaryWriter.Write(pointCloudData.ColumnIndices[validPointIndices[currentValidIndex]]);
            }

            for (var currentInvalidIndex = 0; currentInvalidIndex < countOfInvalidPointIndices; currentInvalidIndex++)
            {
                var invalidReferenceIndex = invalidPointIndices[currentInvalidIndex];
                binaryWriter.Write(pointCloudData.RowIndices[invalidReferenceIndex]);
                binaryWriter.Write(pointCloudData.ColumnIndices[invalidReferenceIndex]);
                binaryWriter.Write(pointCloudData.RGB[invalidReferenceIndex][0]);
                binaryWriter.Write(pointCloudData.RGB[invalidReferenceIndex][1]);
                binaryWriter.Write(pointCloudData.RGB[invalidReferenceIndex][2]);
            }
        }
        catch (Exception ex)
        {
            errorMessage = $"Temporary static structured indices file write error: {ex.Message}{Environment.NewLine}{Environment.NewLine}{ex.StackTrace}";
            return false;
        }

        errorMessage = string.Empty;
        return true;
    }

    /// <summary>
    /// Writing and consuming must use the same base name for both sides to reach the same path.
    /// </summary>
    public static string TemporaryStructureIndicesFileName(string baseFileName) => baseFileName.AppendToFileNameAndReplaceExtension("_StrIndices", "tmp");
}
