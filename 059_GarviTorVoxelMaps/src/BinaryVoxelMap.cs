using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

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
    /// The binary representation of the voxel map has a simple representation of each voxel being populated (true)
    /// or not (false).
    /// </summary>
    public class BinaryVoxelMap : VoxelMapBase
    {
        /// <summary>
        /// Constructor giving the filepath where the voxel map is held.
        /// </summary>
        /// <param name="filePath">The path the voxel map file.</param>
        public BinaryVoxelMap(
            string filePath)
            : base()
        {
            m_FilePath = filePath;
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
            // An index outside the loaded grid, or a map that has not been loaded, is reported as
            // unpopulated instead of throwing.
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

                    // The voxel contents are read as one flat byte list in x-major, then y, then z
                    // order, which is the order WriteBinaryVoxelMapToPly writes them.
                    List<byte> fileMapData = new List<byte>();
                    if (!plyFile.ConfigureReadOfPropertiesFromElement(s_VoxelContentsPlyElement, s_VoxelContentPopulatedPlyProperty, fileMapData, ref errorMessage))
                    {
                        return false;
                    }

                    // read the data from the file
                    if (!plyFile.ReadRequestedData(ref errorMessage))
                    {
                        return false;
                    }

                    // create the voxel structure from the data read in
                    if (!SetParametersFromPlyFile(out errorMessage))
                    {
                        return false;
                    }

                    // The product is widened to long and checked so that large bin counts throw
                    // instead of wrapping. For example, 2000 × 2000 × 1000 is 4,000,000,000
                    // entries, which does not fit in an int or uint.
                    long totalVoxelMapEntries = checked((long)XBinCount * YBinCount * ZBinCount);
                    if (fileMapData.Count != totalVoxelMapEntries)
                    {
                        errorMessage = "Incorrect number of voxel entries in Voxel Map File.";
                        return false;
                    }

                    // The jagged array is rebuilt from scratch, so a failure part way through
                    // leaves a partly filled m_MapData behind.
                    m_MapData = new byte[XBinCount][][];
                    int voxelIndex = 0;
                    for (long xBinIndex = 0; xBinIndex < XBinCount; xBinIndex++)
                    {
                        m_MapData[xBinIndex] = new byte[YBinCount][];
                        for (long yBinIndex = 0; yBinIndex < YBinCount; yBinIndex++)
                        {
                            m_MapData[xBinIndex][yBinIndex] = new byte[ZBinCount];
                            for (long zBinIndex = 0; zBinIndex < ZBinCount; zBinIndex++)
                            {
                                byte voxelValue = fileMapData[voxelIndex++];
                                // Only 0 and 1 are accepted; any other byte rejects the whole
                                // file.
                                if (voxelValue != s_UnpopulatedValue && voxelValue != s_PopulatedValue)
                                {
                                    errorMessage = "Invalid voxel map value read from file.";
                                    return false;
                                }

                                m_MapData[xBinIndex][yBinIndex][zBinIndex] = voxelValue;
                            }
                        }
                    }
                }

                return true;
            }
            catch(Exception ex)
            {
                // ArgumentException is tested first, so its subclass ArgumentNullException is
                // already caught by that test. FileNotFoundException and
                // DirectoryNotFoundException derive from IOException, so they must come before the
                // general IOException branch.
                if (ex is ArgumentException       ||
                    ex is ArgumentNullException   ||
                    ex is PathTooLongException    ||
                    ex is DirectoryNotFoundException ||
                    ex is FileNotFoundException   ||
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
        /// Writes a binary voxel map to the plyfile structure format.
        /// </summary>
        /// <param name="filePath">The file path to write the map to.</param>
        /// <param name="voxelMap">The original voxel map to convert the information from.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the writing was successful or not.</returns>
        public static bool WriteBinaryVoxelMapToPly(
            string filePath,
            VoxelMapBase voxelMap,
            out string errorMessage)
        {
            // create the plyfile structure and add the voxel map parameters to it
            PlyFile plyFile = new PlyFile();

            // The parameters come from the given map, which may be of any VoxelMapBase type; only
            // its IsVoxelPopulated results are stored, so an indexed map's threshold is baked into
            // the 0/1 values.
            if (!voxelMap.AddMapParametersToPlyFile(plyFile, out errorMessage))
            {
                return false;
            }

            // A placeholder element with the full voxel count is added only so the header declares
            // the right element size. The product is computed in long, and grids whose count does
            // not fit in an int are rejected.
            long totalVoxelCount = checked((long)voxelMap.XBinCount * voxelMap.YBinCount * voxelMap.ZBinCount);
            if (totalVoxelCount > int.MaxValue)
            {
                errorMessage = "Too many voxel entries to write to Voxel Map File.";
                return false;
            }
            if (!plyFile.AddFalseElementProperties<byte>(s_VoxelContentsPlyElement, s_VoxelContentPopulatedPlyProperty,
                                                         (int)totalVoxelCount, ref errorMessage))
            {
                return false;
            }

            try
            {
                // FileMode.Create truncates an existing file, so no old bytes remain after the new
                // data.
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

                    // The loop order must match the x, then y, then z order used by LoadFromPly.
                    for (int xBinIndex = 0; xBinIndex < voxelMap.XBinCount; xBinIndex++)
                    {
                        for (int yBinIndex = 0; yBinIndex < voxelMap.YBinCount; yBinIndex++)
                        {
                            for (int zBinIndex = 0; zBinIndex < voxelMap.ZBinCount; zBinIndex++)
                            {
                                if (voxelMap.IsVoxelPopulated(xBinIndex, yBinIndex, zBinIndex))
                                {
                                    plyFileWriter.WriteDataType(s_PopulatedValue);
                                }
                                else
                                {
                                    plyFileWriter.WriteDataType(s_UnpopulatedValue);
                                }
                            }
                        }
                    }
                }

                return true;
            }
            catch(Exception ex)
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

        #region Properties

        /// <summary>
        /// The actual data of voxels of the point cloud arranged in the uniform cuboidal representation.
        /// </summary>
        private byte[][][] m_MapData;

        #endregion // Properties

        #region Fields

        private const int   s_BytesInAnInt         = 4;
        private const int   s_BytesInADouble       = 8;
        /// <summary>
        /// This is (3 × 8) + (6 × 4) = 48 bytes.
        /// </summary>
        private const int   s_BytesInVoxelMapHeader = (3 * s_BytesInADouble) + (6 * s_BytesInAnInt);

        private const byte  s_UnpopulatedValue = 0;
        private const byte  s_PopulatedValue = 1;

        /// <summary>
        /// The file path to where the actual voxel data is held.
        /// </summary>
        private readonly string  m_FilePath;

        #endregion // Fields
    }
}
