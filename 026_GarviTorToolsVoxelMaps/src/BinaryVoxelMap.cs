/*
 * Holds a voxel grid as one byte per voxel, 1 for populated and 0 for empty, and moves it to and
 * from a binary PLY file. LoadFromPly reads the shared grid parameters through the base class
 * together with the per-voxel flags. It checks that the flag count equals
 * XBinCount*YBinCount*ZBinCount, then fills m_MapData with x outermost and z innermost.
 * WriteBinaryVoxelMapToPly is static and works from any VoxelMapBase. It writes the parameter
 * elements through PlyFile, then streams one flag per voxel in that same x, y, z order, so a file
 * written here reads back into the same cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GarviTor.Utilities.FileHandling;
using GarviTor.Spatial.PLYFiles;

namespace GarviTor.Tools.VoxelMaps
{
    public class BinaryVoxelMap : VoxelMapBase
    {
        private const int s_BytesInAnInt = 4;
        private const int s_BytesInADouble = 8;
        private const int s_BytesInVoxelMapHeader = 48;
        private const byte s_UnpopulatedValue = 0;
        private const byte s_PopulatedValue = 1;


        private readonly string m_FilePath;
        /// <summary>
        /// Indexed [x][y][z]. It stays null until LoadFromPly reaches its fill loop. A value
        /// rejection part way through leaves it partly filled.
        /// </summary>
        private byte[][][] m_MapData;


        public BinaryVoxelMap(string filePath)
        {
            m_FilePath = filePath;
        }

        /// <summary>
        /// An index outside the grid, or a map that was never loaded, throws inside the try and is
        /// reported as unpopulated rather than as an error.
        /// </summary>
        public override bool IsVoxelPopulated(int x, int y, int z)
        {
            try
            {
                return m_MapData[x][y][z] == s_PopulatedValue;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false with errorMessage set on each failure path. The order of the steps below
        /// matters: every read target must be registered before the single ReadRequestedData pass,
        /// and the properties can only be set after that pass.
        /// </summary>
        public bool LoadFromPly(out string errorMessage)
        {
            if (!FileUtilities.ValidateFileForReading(m_FilePath, "Voxel Map File", out errorMessage))
            {
                return false;
            }

            try
            {
                // have to keep the file handle open throughout the whole we are reading various  byte sections at 
                // different parts of the processes
                using (FileStream readStream = File.Open(m_FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    PlyFile plyFile = new PlyFile(readStream);
                    if (!string.IsNullOrEmpty(plyFile.HeaderReadError))
                    {
                        errorMessage = plyFile.HeaderReadError;
                        return false;
                    }

                    // this first section is identical to the CloudBasedVoxel id check and parameter handling
                    if (!ReadMapParametersFromPlyFile(plyFile, out errorMessage))
                    {
                        return false;
                    }

                    // Registers the per-voxel flag property alongside the parameter targets set up
                    // above, so the one ReadRequestedData call below fills all of them.
                    List<byte> contentsList = new List<byte>();
                    if (!plyFile.ConfigureReadOfPropertiesFromElement(s_VoxelContentsPlyElement, s_VoxelContentPopulatedPlyProperty, contentsList, ref errorMessage))
                    {
                        return false;
                    }
                    if (!plyFile.ReadRequestedData(ref errorMessage))
                    {
                        return false;
                    }

                    // The parameter lists hold values only after the read pass, so the bin counts
                    // used by the checks below are copied into the properties here.
                    if (!SetParametersFromPlyFile(out errorMessage))
                    {
                        return false;
                    }

                    ulong totalEntries = (ulong)contentsList.Count;
                    ulong xyEntries = (ulong)XBinCount * YBinCount;
                    // The first two tests keep the product in range: once X*Y is no larger than
                    // the entry count, multiplying by any uint ZBinCount still fits in a ulong. A
                    // 2 x 3 x 4 grid needs exactly 24 entries, and 23 or 25 are both rejected.
                    if (XBinCount > totalEntries || xyEntries > totalEntries || xyEntries * ZBinCount != totalEntries)
                    {
                        errorMessage = "Incorrect number of voxel entries in Voxel Map File.";
                        return false;
                    }
                    m_MapData = new byte[XBinCount][][];
                    int dataIndex = 0;
                    for (int x = 0; x < XBinCount; x++)
                    {
                        m_MapData[x] = new byte[YBinCount][];
                        for (int y = 0; y < YBinCount; y++)
                        {
                            m_MapData[x][y] = new byte[ZBinCount];
                            for (int z = 0; z < ZBinCount; z++)
                            {
                                // dataIndex walks the flat list with z changing fastest, which is
                                // the order WriteBinaryVoxelMapToPly emits.
                                byte readValue = contentsList[dataIndex++];
                                // Only 0 and 1 are accepted, because IsVoxelPopulated compares
                                // against 1 exactly.
                                if (readValue != s_UnpopulatedValue && readValue != s_PopulatedValue)
                                {
                                    errorMessage = "Invalid voxel map value read from file.";
                                    return false;
                                }
                                m_MapData[x][y][z] = readValue;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Argument and path errors map to an open failure. They are tested before
                // IOException because FileNotFoundException, DirectoryNotFoundException and
                // PathTooLongException derive from it. Remaining IO errors map to a read failure.
                if (ex is ArgumentException || ex is ArgumentNullException || ex is PathTooLongException || ex is DirectoryNotFoundException || 
                    ex is FileNotFoundException || ex is NotSupportedException)
                {
                    errorMessage = string.Format("Unable to open file {0}.", Path.GetFileName(m_FilePath));
                }
                else if (ex is IOException)
                {
                    errorMessage = string.Format("Unable to read data from file {0}.", Path.GetFileName(m_FilePath));
                }
                else
                {
                    errorMessage = string.Format("Error trying to access/read from file {0}.", Path.GetFileName(m_FilePath));
                }
                return false;
            }
        }

        /// <summary>
        /// Any map type can be written because each voxel goes through IsVoxelPopulated. For an
        /// IndexedVoxelMap this applies the populated threshold here, and only the resulting flag
        /// is stored, not the point indices.
        /// </summary>
        public static bool WriteBinaryVoxelMapToPly(string filePath, VoxelMapBase voxelMap, out string errorMessage)
        {
            PlyFile plyFile = new PlyFile();
            if (!voxelMap.AddMapParametersToPlyFile(plyFile, out errorMessage))
            {
                return false;
            }

            // add ALL the population list as individual lists, then edit data below rather than store copy of result separately
            long totalVoxelCount = checked((long)voxelMap.XBinCount * voxelMap.YBinCount * voxelMap.ZBinCount);
            // The flag element's size is passed as an int, so grids over int.MaxValue voxels are
            // refused before any file is created.
            if (totalVoxelCount > int.MaxValue)
            {
                errorMessage = "Too many voxel entries to write to Voxel Map File.";
                return false;
            }
            int totalSize = (int)totalVoxelCount;
            // Declares the VoxelContents element with totalSize byte entries, so the header
            // announces the voxel count and type.
            if (!plyFile.AddFalseElementProperties<byte>(s_VoxelContentsPlyElement, s_VoxelContentPopulatedPlyProperty, totalSize, ref errorMessage))
            {
                return false;
            }

            // NOW create the file and write out everything
            try
            {
                // Create truncates any existing file, so no leftover bytes remain after the new
                // data.
                using (BinaryWriter writeStream = new BinaryWriter(new FileStream(filePath, FileMode.Create, FileAccess.Write)))
                {
                    plyFile.WriteHeader(writeStream);
                    // Removing the element after the header is written keeps its declaration in
                    // the header, while WriteData below emits only the parameter elements. The
                    // flags are then appended directly.
                    if (!plyFile.RemoveElement(s_VoxelContentsPlyElement, ref errorMessage))
                    {
                        return false;
                    }
                    plyFile.WriteData(writeStream);
                    for (int x = 0; x < voxelMap.XBinCount; x++)
                    {
                        for (int y = 0; y < voxelMap.YBinCount; y++)
                        {
                            for (int z = 0; z < voxelMap.ZBinCount; z++)
                            {
                                // Writes 1 or 0 per voxel in x, y, z order, so LoadFromPly's
                                // nested loops read each flag back into the same cell.
                                if (voxelMap.IsVoxelPopulated(x, y, z))
                                {
                                    writeStream.WriteDataType(s_PopulatedValue);
                                }
                                else
                                {
                                    writeStream.WriteDataType(s_UnpopulatedValue);
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                if (ex is ArgumentException || ex is ArgumentNullException || ex is PathTooLongException || ex is DirectoryNotFoundException ||
                    ex is FileNotFoundException || ex is NotSupportedException)
                {
                    errorMessage = string.Format("Unable to open file {0}.", Path.GetFileName(filePath));
                }
                else if (ex is IOException)
                {
                    errorMessage = string.Format("Unable to write data to file {0}.", Path.GetFileName(filePath));
                }
                else if (ex is IndexOutOfRangeException)
                {
                    // An IndexOutOfRangeException raised while writing is reported as a data error
                    // rather than a file error.
                    errorMessage = string.Format("Error with data trying to write file {0}.", Path.GetFileName(filePath));
                }
                else
                {
                    errorMessage = string.Format("Error trying to access/write to file {0}.", Path.GetFileName(filePath));
                }
                return false;
            }
        }
    }
}
