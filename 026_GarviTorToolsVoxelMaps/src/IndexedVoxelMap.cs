/*
 * Builds and stores, for every voxel, the list of point indices from PointCloudPoints that fall
 * inside it, and saves or loads that grid as a binary PLY file. ProcessData fills MapData from the
 * cloud once the grid parameters are set. IsVoxelPopulated treats a voxel as populated when its
 * list reaches PopulatedThreshold. WriteVoxelMapToPly writes the shared parameters through
 * PlyFile, then each voxel as a uint count followed by that many int indices, in x, y, z order;
 * LoadFromPly reads the same layout back. Empty voxels are null lists in memory and are written as
 * a count of 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Utilities.FileHandling;
using GarviTor.Spatial;
using GarviTor.Spatial.PLYFiles;

namespace GarviTor.Tools.VoxelMaps
{


    public class IndexedVoxelMap : CloudBasedVoxelMap
    {

        /// <summary>
        /// Used only by the loading methods. Maps built from a cloud leave it null.
        /// </summary>
        private readonly string m_FilePath;

        /// <summary>
        /// Indexed [x][y][z]. A cell is null when no point landed in it; otherwise it holds indices
        /// into PointCloudPoints, in ascending order when built by ProcessData.
        /// </summary>
        public List<int>[][][] MapData { get; private set; }

        public IndexedVoxelMap(string filePath)
        {
            m_FilePath = filePath;
        }

        public IndexedVoxelMap(List<PointCloudPoint> pointCloudPoints, double cubeSize, uint populatedThreshold, double scanStartTime = 0) 
            : base (pointCloudPoints, cubeSize, populatedThreshold, scanStartTime) { }



        /// <summary>
        /// A null cell counts as unpopulated even when PopulatedThreshold is 0. Out-of-range
        /// indices or an unbuilt MapData are caught and also give false. With a threshold of 3, a
        /// voxel holding 2 indices is empty and one holding 3 is populated.
        /// </summary>
        public override bool IsVoxelPopulated(int x, int y, int z)
        {
            try
            {
                List<int> voxel = MapData[x][y][z];
                return (voxel != null) && (voxel.Count() >= PopulatedThreshold);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads only the grid parameters from m_FilePath and leaves MapData as it was.
        /// </summary>
        public bool LoadMapParametersOnly(out string errorMessage)
        {
            return LoadMapParametersOnly(m_FilePath, out errorMessage);
        }

        public bool LoadFromPly(out string errorMessage)
        {
            if (!FileUtilities.ValidateFileForReading(m_FilePath, "Voxel Map File", out errorMessage))
            {
                return false;
            }

            try
            {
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

                        // this first section is identical to the BinOnlyVoxel id check and parameter handling
                        if (!ReadMapParametersFromPlyFile(plyFile, out errorMessage))
                        {
                            return false;
                        }

                        // The reader wraps the same stream, so the voxel records below are read
                        // from wherever the parameter read leaves the stream position.
                        using (BinaryReader reader = new BinaryReader(readStream))
                        {
                            if (!plyFile.ReadRequestedData(reader, ref errorMessage))
                            {
                                return false;
                            }

                            // The bin counts used by the size checks and loops exist only after
                            // this copy.
                            if (!SetParametersFromPlyFile(out errorMessage))
                            {
                                return false;
                            }

                            // every voxel holds at least its node count, so the bin counts cannot exceed what the file holds
                            ulong availableEntries = (ulong)Math.Max(0L, reader.BaseStream.Length - reader.BaseStream.Position) / sizeof(uint);
                            // Testing ZBinCount against availableEntries / xyEntries avoids
                            // forming X*Y*Z, which could overflow. Example: 400 bytes left give
                            // 100 entries, so a 5 x 5 x 5 grid fails because 5 > 100 / 25.
                            ulong xyEntries = (ulong)XBinCount * YBinCount;
                            if (XBinCount > availableEntries || xyEntries > availableEntries ||
                                (xyEntries > 0 && ZBinCount > availableEntries / xyEntries))
                            {
                                errorMessage = "Incorrect number of voxel entries in Voxel Map File.";
                                return false;
                            }

                            // Allocation happens only after the size check, so the array sizes are
                            // bounded by the bytes remaining in the file.
                            MapData = new List<int>[(int)XBinCount][][];
                            for (int x = 0; x < XBinCount; x++)
                            {
                                MapData[x] = new List<int>[(int)YBinCount][];
                                for (int y = 0; y < YBinCount; y++)
                                {
                                    MapData[x][y] = new List<int>[(int)ZBinCount];
                                    for (int z = 0; z < ZBinCount; z++)
                                    {
                                        // Each record is a uint count followed by that many int
                                        // indices. A count above int.MaxValue fails in
                                        // Convert.ToInt32 and ends in the generic error message.
                                        int nodeCount = System.Convert.ToInt32(reader.ReadDataType(typeof(uint)));
                                        // Rejects a count larger than the int entries left in the
                                        // stream, before a list of that capacity is allocated.
                                        if (nodeCount > (reader.BaseStream.Length - reader.BaseStream.Position) / sizeof(int))
                                        {
                                            errorMessage = "Incorrect number of voxel entries in Voxel Map File.";
                                            return false;
                                        }
                                        // A count of 0 leaves the cell null, matching how the
                                        // writer saves both null and empty lists.
                                        if (nodeCount > 0)
                                        {
                                            MapData[x][y][z] = new List<int>(nodeCount);
                                            for (int n = 0; n < nodeCount; n++)
                                            {
                                                MapData[x][y][z].Add((int)reader.ReadDataType(typeof(int)));
                                            }
                                        }
                                    }
                                }
                            }                            
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Argument and path errors are tested first because several of them derive from
                // IOException. Other IO errors are reported as read failures.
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
        /// The grid must already be set, through CalculateVoxelEdges, CopyVoxelParameters or a
        /// parameter load, and CubeSize must be positive. Each call rebuilds MapData from scratch.
        /// </summary>
        public override bool ProcessData(out string errorMessage)
        {
            errorMessage = "";
            if (PointCloudPoints == null || PointCloudPoints.Count < 1)
            {
                errorMessage = "No cloud data to process.";
                return false;
            }
            if (XBinCount == 0 || YBinCount == 0 || ZBinCount == 0 || CubeSize < double.Epsilon)
            {
                errorMessage = "Invalid voxel parameters - cannot process.";
                return false;
            }

            MapData = new List<int>[XBinCount][][];
            for (int i = 0; i < XBinCount; i++)
            {
                MapData[i] = new List<int>[YBinCount][];
                for (int j = 0; j < YBinCount; j++)
                {
                    // Cells start null and get a list only when a point lands in them.
                    MapData[i][j] = new List<int>[ZBinCount];
                }
            }

            int totalPoints = PointCloudPoints.Count();
            // Each point goes into at most one cell, and points outside the grid are skipped.
            // Because n rises, each list ends up sorted.
            for (int n = 0; n < totalPoints; n++)
            {
                // HAS to be in same order as sequential writes to file!!
                if (AddPointToVoxel(n, out int levelIndex, out int rowIndex, out int colIndex))
                {
                    if (MapData[levelIndex][rowIndex][colIndex] == null)
                    {
                        MapData[levelIndex][rowIndex][colIndex] = new List<int>();
                    }
                    MapData[levelIndex][rowIndex][colIndex].Add(n);
                }
            }
            return true;
        }

        /// <summary>
        /// MapData must be built first. A null MapData throws inside the write loop and returns
        /// false with the generic write message.
        /// </summary>
        public bool WriteVoxelMapToPly(string filePath, out string errorMessage)
        {
            PlyFile plyFile = new PlyFile();
            if (!AddMapParametersToPlyFile(plyFile, out errorMessage))
            {
                return false;
            }
            // The cube count is multiplied in long, and grids whose count does not fit in an int
            // are rejected.
            long totalVoxelCount = checked((long)XBinCount * YBinCount * ZBinCount);
            if (totalVoxelCount > int.MaxValue)
            {
                errorMessage = "Too many voxel entries to write to Voxel Map File.";
                return false;
            }
            // The list property declares the voxel element in the header with uint counts and int
            // entries. It is removed after WriteHeader, so WriteData emits only the parameters and
            // the records are written by hand below.
            if (!plyFile.AddFalseListPropertyToElement<int>(s_VoxelContentsPlyElement, s_VoxelContentIndicesPlyProperty, (int)totalVoxelCount, typeof(uint), ref errorMessage))
            {
                return false;
            }

            // NOW create the file and write out everything
            try
            {
                // Create replaces the whole content of an existing file.
                using (BinaryWriter writeStream = new BinaryWriter(new FileStream(filePath, FileMode.Create, FileAccess.Write)))
                {
                    plyFile.WriteHeader(writeStream);
                    if (!plyFile.RemoveElement(s_VoxelContentsPlyElement, ref errorMessage))
                    {
                        return false;
                    }
                    plyFile.WriteData(writeStream);
                    for (int x = 0; x < XBinCount; x++)
                    {
                        for (int y = 0; y < YBinCount; y++)
                        {
                            for (int z = 0; z < ZBinCount; z++)
                            {
                                var voxelList = MapData[x][y][z];
                                // Null and empty cells are written the same way, as a single 0
                                // count.
                                if (voxelList == null || voxelList.Count == 0)
                                {
                                    uint noEntries = 0;
                                    writeStream.WriteDataType(noEntries);
                                }
                                else
                                {
                                    // The count is written first, then the indices, which is the
                                    // layout LoadFromPly expects.
                                    uint totalThisX = (uint)voxelList.Count();
                                    writeStream.WriteDataType(totalThisX);
                                    for (int i = 0; i < totalThisX; i++)
                                    {
                                        writeStream.WriteDataType(voxelList[i]);
                                    }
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
