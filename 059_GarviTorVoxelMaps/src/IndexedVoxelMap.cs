using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using GarviTor.Spatial;
using GarviTor.Spatial.PLYFiles;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.VoxelMaps
{
    /// <summary>
    /// A representation of a discretisation of 3D point cloud data into cubic voxels. The voxel map is not intended
    /// to represent separate cuboidal intervals for each axis, so that the cubes have equal lengths in each dimension.
    /// The map must be based on the parameters of at least one voxel in each dimension being populated, and having a
    /// size on each side of <see cref="VoxelMapBase.CubeSize"/>. The voxelisation of the 3D space is set up so that the
    /// 'first edges' are the minimum edges of the first voxel from the origin in each dimension. For example the
    /// defining coordinate of the first voxel is (<see cref="VoxelMapBase.XFirstEdge"/>,
    /// <see cref="VoxelMapBase.YFirstEdge"/>, <see cref="VoxelMapBase.ZFirstEdge"/>). Application specific information
    /// can also be a straightforward part of the voxel map description, such as a time value that may represent the
    /// start, or midpoint, or end of the scan of the 3D data. It is often valid to disregard interpolated parts of the
    /// scan, or other isolated results, by only working with the voxels that meet a threshold number of mapped points.
    ///
    /// The indexed representation of the voxel map has a more flexible representation that keeps a list of indices of
    /// points of point cloud data that are mapped to each voxel. The populated threshold parameter can be used to
    /// disregard voxels that are populated with too small a number of points.
    /// </summary>
    public class IndexedVoxelMap : CloudBasedVoxelMap
    {
        /// <summary>
        /// The actual data of voxels of the point cloud arranged in the uniform cuboidal representation. Each voxel is a list of indices of
        /// points that belong to the pointcloud that the indexed voxel map is representing.
        /// </summary>
        public List<int>[][][] MapData
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor giving the filepath where the voxel map is held.
        /// </summary>
        /// <param name="filePath">The path the voxelised indexed pointcloud map file.</param>
        public IndexedVoxelMap(
            string filePath)
            : base()
        {
            m_FilePath = filePath;
        }

        /// <summary>
        /// Constructor that is initialised to store the point cloud as an indexed voxelised representation.
        /// </summary>
        /// <param name="pointCloudPoints">A point cloud.</param>
        /// <param name="cubeSize">The height, width and length that each voxel will be, given the uniform cuboidal discretisation of the 3D space.</param>
        /// <param name="populatedThreshold">The minimum number of points a voxel must have to be considered populated, which is part of a surface.
        /// Set this to 0 if each voxel with at least one point in should be representing surface.</param>
        /// <param name="scanStartTime">The time at the start of the scan for the recording of the given point cloud. A value of 0 is appropriate if
        /// all the points come from a single scan, or if there is temporal meaning to a different start time.</param>
        public IndexedVoxelMap(
            List<PointCloudPoint> pointCloudPoints,
            double cubeSize,
            uint populatedThreshold,
            double scanStartTime = 0)
            : base(pointCloudPoints, cubeSize, populatedThreshold, scanStartTime)
        {
        }

        /// <summary>
        /// Indicates whether a voxel is considered populated, and thus represents part of a surface. This depends
        /// on the specific representation and what criteria is used.
        /// </summary>
        /// <param name="x">The x coordinate of the voxel.</param>
        /// <param name="y">The y coordinate of the voxel.</param>
        /// <param name="z">The z coordinate of the voxel.</param>
        /// <returns>True if the voxel is populated, false otherwise.</returns>
        public override bool IsVoxelPopulated(
            int x,
            int y,
            int z)
        {
            try
            {
                // A null entry means no points were added to that voxel. An out-of-range index, or
                // MapData not yet built, is caught below and reported as unpopulated.
                List<int> mapEntry = MapData[x][y][z];

                // A voxel is populated when its count is at least PopulatedThreshold. With a
                // threshold of 0, an empty but non-null list would also count, although this class
                // never stores empty lists.
                return mapEntry != null && !(mapEntry.Count() < PopulatedThreshold);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Load the voxel map from a file containing only the map parameters, not all the point cloud indexed voxel occupancy data.
        /// </summary>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the voxel map parameters were successfully loaded from the file.</returns>
        public bool LoadMapParametersOnly(
           out string errorMessage)
        {
            // The base overload is protected, so this public version supplies the path given to
            // the constructor.
            return LoadMapParametersOnly(m_FilePath, out errorMessage);
        }

        /// <summary>
        /// Loads the voxel map from the file at the voxel map's initially given file path.
        /// </summary>
        /// <param name="errorMessage">A message of the reason that the map cannot be loaded from the file.</param>
        /// <returns>Whether the map was loaded from the file.</returns>
        public bool LoadFromPly(
            out string errorMessage)
        {
            // check file specific issues
            if (!FileUtilities.ValidateFileForReading(m_FilePath, "Voxel Map File", out errorMessage))
            {
                return false;
            }

            try
            {
                using (FileStream fileStream = File.Open(m_FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // read the header of the file and return any errors
                    PlyFile plyFile = new PlyFile(fileStream);
                    if (!String.IsNullOrEmpty(plyFile.HeaderReadError))
                    {
                        errorMessage = plyFile.HeaderReadError;
                        return false;
                    }

                    // work out that we're reading the correct sort of data, that we can, and get ready for it
                    if (!ReadMapParametersFromPlyFile(plyFile, out errorMessage))
                    {
                        return false;
                    }

                    // configure the input of the voxel contents with a binary reader - this requires access to the voxel map contents and bypasses the plyfile object code
                    using (BinaryReader inputStream = new BinaryReader(fileStream))
                    {
                        // read the data from the file
                        if (!plyFile.ReadRequestedData(inputStream, ref errorMessage))
                        {
                            return false;
                        }

                        // create the voxel structure from the data read in
                        if (!SetParametersFromPlyFile(out errorMessage))
                        {
                            return false;
                        }

                        // each voxel holds at least its point count, so the remaining data must cover every voxel
                        long totalVoxelMapEntries = checked((long)XBinCount * YBinCount * ZBinCount);
                        // Each voxel takes at least its 4-byte count, so the bytes remaining
                        // divided by 4 must be at least the voxel total. For example, 100 voxels
                        // need at least 400 bytes left.
                        if (totalVoxelMapEntries > (inputStream.BaseStream.Length - inputStream.BaseStream.Position) / sizeof(uint))
                        {
                            errorMessage = "Incorrect number of voxel entries in Voxel Map File.";
                            return false;
                        }

                        // read the voxel content
                        MapData = new List<int>[XBinCount][][];
                        for (long xBinIndex = 0; xBinIndex < XBinCount; xBinIndex++)
                        {
                            MapData[xBinIndex] = new List<int>[YBinCount][];
                            for (long yBinIndex = 0; yBinIndex < YBinCount; yBinIndex++)
                            {
                                MapData[xBinIndex][yBinIndex] = new List<int>[ZBinCount];
                                for (long zBinIndex = 0; zBinIndex < ZBinCount; zBinIndex++)
                                {
                                    // Convert.ToInt32 throws OverflowException for counts above
                                    // int.MaxValue, which falls into the generic error message
                                    // below.
                                    int voxelPointCount = Convert.ToInt32(inputStream.ReadDataType(typeof(uint)));
                                    // The count is checked against the remaining bytes before a
                                    // list of that capacity is allocated, so a corrupt count
                                    // cannot request a huge allocation.
                                    if (voxelPointCount > (inputStream.BaseStream.Length - inputStream.BaseStream.Position) / sizeof(int))
                                    {
                                        errorMessage = "Invalid voxel map value read from file.";
                                        return false;
                                    }

                                    // Voxels with a count of zero stay null rather than holding
                                    // empty lists, which keeps them consistent with ProcessData.
                                    if (voxelPointCount > 0)
                                    {
                                        MapData[xBinIndex][yBinIndex][zBinIndex] = new List<int>(voxelPointCount);
                                        for (int pointCount = 0; pointCount < voxelPointCount; pointCount++)
                                        {
                                            MapData[xBinIndex][yBinIndex][zBinIndex].Add((int)inputStream.ReadDataType(typeof(int)));
                                        }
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
                if (ex is ArgumentException ||
                    ex is ArgumentNullException ||
                    ex is PathTooLongException ||
                    ex is DirectoryNotFoundException ||
                    ex is FileNotFoundException ||
                    ex is NotSupportedException)
                {
                    errorMessage = String.Format("Unable to open file {0}.", Path.GetFileName(m_FilePath));
                }
                else if (ex is IOException)
                {
                    errorMessage = String.Format("Unable to read data from file {0}.", Path.GetFileName(m_FilePath));
                }
                else
                {
                    errorMessage = String.Format("Error trying to access/read from file {0}.", Path.GetFileName(m_FilePath));
                }

                return false;
            }
        }

        /// <summary>
        /// Populates the voxel map with voxels through the addition of the points from the point cloud.
        /// </summary>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>False if the point cloud can not be added to the map, otherwise true.</returns>
        public override bool ProcessData(
            out string errorMessage)
        {
            errorMessage = "";
            // Edges must already have been calculated, because zero bin counts are rejected below.
            if (PointsToVoxelise.IsEmpty)
            {
                errorMessage = "No cloud data to process.";
                return false;
            }

            // Comparing against Double.Epsilon rejects zero and negative cube sizes.
            if (XBinCount == 0 || YBinCount == 0 || ZBinCount == 0 ||
                CubeSize < Double.Epsilon)
            {
                errorMessage = "Invalid voxel parameters - cannot process.";
                return false;
            }

            // MapData is rebuilt on every call, so processing twice does not accumulate indices.
            // Voxels are left null until a point lands in them.
            MapData = new List<int>[XBinCount][][];
            for (int xBinIndex = 0; xBinIndex < XBinCount; xBinIndex++)
            {
                MapData[xBinIndex] = new List<int>[YBinCount][];
                for (int yBinIndex = 0; yBinIndex < YBinCount; yBinIndex++)
                {
                    MapData[xBinIndex][yBinIndex] = new List<int>[ZBinCount];
                }
            }

            int noOfPoints = PointsToVoxelise.Count;
            for (int pointIndex = 0; pointIndex < noOfPoints; pointIndex++)
            {
                int xBinIndex, yBinIndex, zBinIndex;
                // Points outside the grid are skipped silently. A stored index is the point's
                // position in PointsToVoxelise, so it is only meaningful against that same point
                // order.
                if (AddPointToVoxel(pointIndex, out xBinIndex, out yBinIndex, out zBinIndex))
                {
                    if (MapData[xBinIndex][yBinIndex][zBinIndex] == null)
                    {
                        MapData[xBinIndex][yBinIndex][zBinIndex] = new List<int>();
                    }

                    MapData[xBinIndex][yBinIndex][zBinIndex].Add(pointIndex);
                }
            }

            return true;
        }

        /// <summary>
        /// Saves the pointcloud voxel map value at each point voxel in Ply format, with a 'VoxelContents' element and each voxel contains index
        /// values of the location in the point cloud data of each point within that voxel. The file also records all the variables that define the
        /// voxelisation of the 3D space. The voxelisation variables that are recorded are:
        /// First edges of bins, Bin counts, Cube size, Populated threshold and Scan start time.
        /// </summary>
        /// <param name="filePath">The path of where to write the file.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the map was saved to the location.</returns>
        public bool WriteVoxelMapToPly(
            string filePath,
            out string errorMessage)
        {
            // note that we are not using anything from the voxelmap base apart from the map parameters, so we don't need a bespoke class
            // as we can write the information directly

            PlyFile plyFile = new PlyFile();

            if (!AddMapParametersToPlyFile(plyFile, out errorMessage))
            {
                return false;
            }

            // The placeholder list element declares a uint count prefix per voxel followed by int
            // indices, matching what LoadFromPly reads.
            long totalVoxelCount = checked((long)XBinCount * YBinCount * ZBinCount);
            if (totalVoxelCount > int.MaxValue)
            {
                errorMessage = "Too many voxel entries to write to Voxel Map File.";
                return false;
            }
            if (!plyFile.AddFalseListPropertyToElement<int>(s_VoxelContentsPlyElement, s_VoxelContentIndicesPlyProperty,
                                                            (int)totalVoxelCount, typeof(uint), ref errorMessage))
            {
                return false;
            }

            try
            {
                // FileMode.Create truncates any existing file, so no bytes from a longer
                // earlier file remain after the new data.
                using (BinaryWriter plyFileWriter = new BinaryWriter(new FileStream(filePath, FileMode.Create, FileAccess.Write)))
                {
                    // write the plyfile header to the file
                    plyFile.WriteHeader(plyFileWriter);

                    // now move the binary writer into position for writing the data
                    if (!plyFile.RemoveElement(s_VoxelContentsPlyElement, ref errorMessage))
                    {
                        return false;
                    }
                    plyFile.WriteData(plyFileWriter);

                    for (int xBinIndex = 0; xBinIndex < XBinCount; xBinIndex++)
                    {
                        for (int yBinIndex = 0; yBinIndex < YBinCount; yBinIndex++)
                        {
                            for (int zBinIndex = 0; zBinIndex < ZBinCount; zBinIndex++)
                            {
                                // A null voxel and an empty voxel are both written as a count of
                                // 0.
                                List<int> voxelList = MapData[xBinIndex][yBinIndex][zBinIndex];
                                if (voxelList == null || voxelList.Count == 0)
                                {
                                    uint voxelListSize = 0;
                                    plyFileWriter.WriteDataType(voxelListSize);
                                }
                                else
                                {
                                    uint voxelListSize = (uint)voxelList.Count();
                                    plyFileWriter.WriteDataType(voxelListSize);

                                    for (int voxelListIndex = 0; voxelListIndex < voxelListSize; voxelListIndex++)
                                    {
                                        plyFileWriter.WriteDataType(voxelList[voxelListIndex]);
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
                if (ex is ArgumentException || ex is ArgumentNullException || ex is PathTooLongException ||
                    ex is DirectoryNotFoundException || ex is FileNotFoundException || ex is NotSupportedException)
                {
                    errorMessage = String.Format("Unable to open file {0}.", Path.GetFileName(filePath));
                }
                else if (ex is IOException)
                {
                    errorMessage = String.Format("Unable to write data to file {0}.", Path.GetFileName(filePath));
                }
                else if(ex is IndexOutOfRangeException)
                {
                    errorMessage = String.Format("Error with data trying to write file {0}.", Path.GetFileName(filePath));
                }
                else
                {
                    errorMessage = String.Format("Error trying to access/write to file {0}.", Path.GetFileName(filePath));
                }
                return false;
            }
        }

        #region Fields

        /// <summary>
        /// The file path to where the actual voxel data is held.
        /// </summary>
        private readonly string  m_FilePath;

        #endregion // Fields
    }
}
