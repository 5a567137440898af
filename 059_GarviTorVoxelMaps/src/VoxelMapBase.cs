using System;
using System.Collections.Generic;
using System.IO;

using GarviTor.Spatial;
using GarviTor.Spatial.PLYFiles;
using GarviTor.Utilities.FileHandling;


namespace GarviTor.VoxelMaps
{
    /// <summary>
    /// A base class for the representation of a discretisation of 3D point cloud data into cubic voxels. The voxel
    /// map is not intended to represent separate cuboidal intervals for each axis, so that the cubes have equal
    /// lengths in each dimension.  The map must be based on the parameters of at least one voxel in each dimension
    /// being populated, and having a size on each side of <see cref="CubeSize"/>. The voxelisation of the 3D space is
    /// set up so that the 'first edges' are the minimum edges of the first voxel from the origin in each dimension.
    /// For example the defining coordinate of the first voxel is (<see cref="XFirstEdge"/>, <see cref="YFirstEdge"/>,
    /// <see cref="ZFirstEdge"/>). Application specific information can also be a straightforward part of the voxel
    /// map description, such as a time value that may represent the start, or midpoint, or end of the scan of the 3D
    /// data. It is often valid to disregard interpolated parts of the scan, or other isolated results, by only working
    /// with the voxels that meet a threshold number of mapped points.
    /// </summary>
    public abstract class VoxelMapBase
    {
        #region Constructors

        /// <summary>
        /// Constructor for the base class that does nothing.
        /// </summary>
        public VoxelMapBase()
        {
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Checks whether the voxelisation of the 3D space for that represented by appropriate point cloud data
        /// with the given parameters is detemined in the same way as this voxel map.
        /// </summary>
        /// <param name="other">Another voxel map to compare to.</param>
        /// <returns>Whether the voxelisation is effectively the same as this voxel map.</returns>
        public bool ProcessingParametersAreEqual(VoxelMapBase other)
        {
            // Every grid parameter and the threshold must match exactly, with doubles compared by
            // exact equality, so two maps fitted from slightly different extents count as
            // different. Scan start time is not compared, so maps from different scans with the
            // same grid are equal here.
            return XBinCount == other.XBinCount && XFirstEdge == other.XFirstEdge &&
                   YBinCount == other.YBinCount && YFirstEdge == other.YFirstEdge &&
                   ZBinCount == other.ZBinCount && ZFirstEdge == other.ZFirstEdge &&
                   CubeSize == other.CubeSize && PopulatedThreshold == other.PopulatedThreshold;
        }

        /// <summary>
        /// Indicates whether a voxel is considered populated, and thus represents part of a surface. This depends
        /// on the specific representation and what criteria is used.
        /// </summary>
        /// <param name="x">The x coordinate of the voxel.</param>
        /// <param name="y">The y coordinate of the voxel.</param>
        /// <param name="z">The z coordinate of the voxel.</param>
        /// <returns>True if the voxel is populated, false otherwise.</returns>
        public abstract bool IsVoxelPopulated(
            int x,
            int y,
            int z);

        /// <summary>
        /// Writes the parameters that define the 3D space that voxelises a point cloud, to be added to a plyfile
        /// structure that contained defined elements ready for its data information to be filled.
        /// </summary>
        /// <param name="plyFile">The plyfile to write the information to.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the parameters were successfully written to the plyfile structure.</returns>
        public bool AddMapParametersToPlyFile(
            PlyFile plyFile,
            out string errorMessage)
        {
            errorMessage = "";

            // Elements are added in a fixed order (first edges, counts, size, threshold, scan
            // start) and the header is written in that order, so readers configured in the same
            // order find them; the first failing add stops the rest and leaves the plyfile partly
            // filled.
            List<double> firstEdges = new List<double>() { XFirstEdge, YFirstEdge, ZFirstEdge };
            if (!plyFile.AddElementProperties(s_VoxelFirstEdgesPlyElement, s_XYZPlyProperty, firstEdges, ref errorMessage))
            {
                return false;
            }

            // Bin counts are stored as unsigned values, matching the uint list that
            // ReadMapParametersFromPlyFile configures for the same element.
            List<uint> binCounts = new List<uint>() { XBinCount, YBinCount, ZBinCount };
            if (!plyFile.AddElementProperties(s_VoxelCountsPlyElement, s_XYZPlyProperty, binCounts, ref errorMessage))
            {
                return false;
            }

            List<double> cubeSize = new List<double>() { CubeSize };
            if (!plyFile.AddElementProperties(s_VoxelSizePlyElement, s_VoxelSizePlyProperty, cubeSize, ref errorMessage))
            {
                return false;
            }

            List<uint> populatedThreshold = new List<uint>() { PopulatedThreshold };
            if (!plyFile.AddElementProperties(s_DensityPlyElement, s_DensityThresholdPlyProperty, populatedThreshold, ref errorMessage))
            {
                return false;
            }

            // Scan start time is always written, but on reading it is optional, so files without
            // it still load and keep the current value.
            List<double> scanTime = new List<double>() { ScanStartTime };
            if (!plyFile.AddElementProperties(s_ScanStartTimePlyElement, s_ScanStartTimePlyProperty, scanTime, ref errorMessage))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enables elements of a plyfile structure, whose data the given plyfile object is carrying, to be associated
        /// with the 3D space voxelisation, ready for the data to be read from the file.
        /// </summary>
        /// <param name="plyFile">The plyfile to read the information from.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the structures within the plyfile were successfully defined as the 3D space voxelisation parameters.</returns>
        public bool ReadMapParametersFromPlyFile(
            PlyFile plyFile,
            out string errorMessage)
        {
            // Fresh lists are created on every call so a previous read cannot leave values behind;
            // the plyfile fills these lists later, when ReadRequestedData runs, not during this
            // method.
            m_PlyFileFirstEdges  = new List<double>();
            m_PlyFileBinCounts   = new List<uint>();
            m_PlyFileCubeSize    = new List<double>();
            m_PlyFilePopulatedThreshold = new List<uint>();
            m_PlyFileScanStartTime = new List<double>();

            // The first two calls take an out error message and the later ones take it by ref; the
            // ref calls depend on the message already being assigned by the earlier calls.
            if (!plyFile.ConfigureReadOfPropertiesFromElement(s_VoxelFirstEdgesPlyElement, s_XYZPlyProperty, m_PlyFileFirstEdges as List<double>, out errorMessage))
            {
                return false;
            }

            if (!plyFile.ConfigureReadOfPropertiesFromElement(s_VoxelCountsPlyElement, s_XYZPlyProperty, m_PlyFileBinCounts, out errorMessage))
            {
                return false;
            }

            if (!plyFile.ConfigureReadOfPropertiesFromElement(s_VoxelSizePlyElement, s_VoxelSizePlyProperty, m_PlyFileCubeSize, ref errorMessage))
            {
                return false;
            }

            if (!plyFile.ConfigureReadOfPropertiesFromElement(s_DensityPlyElement, s_DensityThresholdPlyProperty, m_PlyFilePopulatedThreshold, ref errorMessage))
            {
                return false;
            }

            if (!plyFile.ConfigureReadOfPropertiesFromElement(s_ScanStartTimePlyElement, s_ScanStartTimePlyProperty, m_PlyFileScanStartTime, ref errorMessage))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the parameters that define the 3D space voxelisation from data read from a plyfile.
        /// </summary>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the parameters were successfully determined from the data read from the plyfile.</returns>
        public bool SetParametersFromPlyFile(
            out string errorMessage)
        {
            errorMessage = "";

            // Each list must hold exactly the count written by AddMapParametersToPlyFile: three
            // edges, three counts, one size and one threshold. Any other count means the element
            // was missing or malformed. This path returns false with an empty error message.
            if (m_PlyFileFirstEdges == null || m_PlyFileFirstEdges.Count != 3 ||
                m_PlyFileBinCounts == null || m_PlyFileBinCounts.Count != 3 ||
                m_PlyFileCubeSize == null || m_PlyFileCubeSize.Count != 1 ||
                m_PlyFilePopulatedThreshold == null || m_PlyFilePopulatedThreshold.Count != 1)
            {
                return false;
            }

            // Parameters are only assigned after every check has passed, so a failed read never
            // leaves the map half updated.
            XFirstEdge = m_PlyFileFirstEdges[0];
            YFirstEdge = m_PlyFileFirstEdges[1];
            ZFirstEdge = m_PlyFileFirstEdges[2];

            XBinCount  = m_PlyFileBinCounts[0];
            YBinCount  = m_PlyFileBinCounts[1];
            ZBinCount  = m_PlyFileBinCounts[2];

            CubeSize   = m_PlyFileCubeSize[0];

            PopulatedThreshold = m_PlyFilePopulatedThreshold[0];

            // A missing or malformed scan start time is tolerated and leaves ScanStartTime as it
            // was instead of failing the load.
            if (m_PlyFileScanStartTime != null && m_PlyFileScanStartTime.Count == 1)
            {
                ScanStartTime = m_PlyFileScanStartTime[0];
            }

            return true;
        }

        /// <summary>
        /// Load the voxel map from a file containing only the map parameters, not all the voxel occupancy data.
        /// </summary>
        /// <param name="filePath">The path of the file to be loaded.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the voxel map parameters were successfully loaded from the file.</returns>
        protected bool LoadMapParametersOnly(
            string filePath,
            out string errorMessage)
        {
            // check file specific issues
            if (!FileUtilities.ValidateFileForReading(filePath, "Voxel Map File", out errorMessage))
            {
                return false;
            }

            // The steps run in a fixed order: read the header, configure which elements to
            // capture, read the data into those lists, then convert them. SetParametersFromPlyFile
            // before ReadRequestedData would find the lists empty and fail.
            using (FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // read the header of the file and return any errors
                PlyFile plyFile = new PlyFile(fileStream);
                // A non-empty HeaderReadError means the header could not be parsed, so nothing
                // further is attempted on the stream.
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
            }

            return true;
        }

        #endregion // Methods

        #region Properties

		/// <summary>
		/// Gets the red, green and blue RGB colour value for the colour black.
		/// </summary>
		public static ushort[] Black
		{
			get;
		} = new ushort[] { 0, 0, 0 };

		/// <summary>
		/// Gets the red, green and blue RGB colour value for the colour gray.
		/// </summary>
		public static ushort[] Grey
		{
			get;
		} = new ushort[] { 145, 145, 145 };

		/// <summary>
		/// Gets the red, green and blue RGB colour value for the colour green.
		/// </summary>
		public static ushort[] Green
		{
			get;
		} = new ushort[] { 85, 255, 85 };

		/// <summary>
		/// Gets the red, green and blue RGB colour value for the colour blue.
		/// </summary>
		public static ushort[] Blue
		{
			get;
		} = new ushort[] { 130, 200, 220 };

		/// <summary>
		/// Gets the red, green and blue RGB colour value for the colour red.
		/// </summary>
		public static ushort[] Red
		{
			get;
		} = new ushort[] { 255, 0, 0 };

		/// <summary>
		/// Number of voxels along x direction.
		/// </summary>
		public uint XBinCount
		{
			// The setters are protected so the grid is changed only by derived classes, either
			// through fitting or through loading from file.
			get;
			protected set;
		}

        /// <summary>
        /// The minimum outer edge of the first voxel along x direction.
        /// </summary>
        public double XFirstEdge
        {
            get;
            protected set;
        }

        /// <summary>
        /// Number of voxels along y direction.
        /// </summary>
        public uint YBinCount
        {
            get;
            protected set;
        }

        /// <summary>
        /// The minimum outer edge of the first voxel along y direction.
        /// </summary>
        public double YFirstEdge
        {
            get;
            protected set;
        }

        /// <summary>
        /// Number of voxels along z direction.
        /// </summary>
        public uint ZBinCount
        {
            get;
            protected set;
        }

        /// <summary>
        /// The minimum outer edge of the first voxel along z direction.
        /// </summary>
        public double ZFirstEdge
        {
            get;
            protected set;
        }

        /// <summary>
        /// Bin size of voxels in x, y and z directions.
        /// </summary>
        public double CubeSize
        {
            get;
            protected set;
        }

        /// <summary>
        /// Minimum number of point cloud points required to be in each voxel to be counted as populated.
        /// </summary>
        public uint PopulatedThreshold
        {
            get;
            protected set;
        }

        /// <summary>
        /// The start of the scan of the point cloud, in seconds from an arbitrary scanner starting point.
        /// </summary>
        public double ScanStartTime
        {
            get;
            protected set;
        }
        #endregion // Properties

        #region Fields

        /// <summary>
        /// The base name of the plyfile element holding the first edges of voxels in each dimension.
        /// </summary>
        protected const string s_VoxelFirstEdgesPlyElement = "VoxelFirstEdges";

        /// <summary>
        /// The base name of the plyfile element holding the numbers of the voxels, which is the number needed in
        /// each dimension to wholly envelope the data.
        /// </summary>
        protected const string s_VoxelCountsPlyElement = "VoxelCounts";

        /// <summary>
        /// The base name of the plyfile element holding the height of the voxel, which is a cube, so is the same for
        /// each dimension.
        /// </summary>
        protected const string s_VoxelSizePlyElement = "VoxelSize";

        /// <summary>
        /// The property of the height of the voxel plyfile element.
        /// </summary>
        protected const string s_VoxelSizePlyProperty = "size";

        /// <summary>
        /// The base name of the plyfile element holding the threshold setting required to decide a voxel is populated.
        /// Note this is still described as density, not number of points, to be backward compatible.
        /// </summary>
        protected const string s_DensityPlyElement = "Density";

        /// <summary>
        /// The property of the threshold setting plyfile element.
        /// </summary>
        protected const string s_DensityThresholdPlyProperty = "threshold";

        /// <summary>
        /// The base name of the plyfile element holding the information about the start of the scan.
        /// </summary>
        protected const string s_ScanStartTimePlyElement = "ScanStart";

        /// <summary>
        /// The property of the scan start time plyfile element.
        /// </summary>
        protected const string s_ScanStartTimePlyProperty = "time";

        /// <summary>
        /// The base name of the plyfile element holding the contents of the voxels.
        /// </summary>
        protected const string s_VoxelContentsPlyElement = "VoxelContents";

        /// <summary>
        /// The property of the voxel contents plyfile element for a populated binary voxel.
        /// </summary>
        protected const string s_VoxelContentPopulatedPlyProperty = "populated";

        /// <summary>
        /// The property of the voxel contents plyfile element for a list of indices (the points of a pointcloud belonging to the voxel).
        /// </summary>
        protected const string s_VoxelContentIndicesPlyProperty = "indices";

        /// <summary>
        /// A list of the property names needed in ply files to represent coordinates.
        /// </summary>
        protected static readonly List<string> s_XYZPlyProperty = new List<string>() { "x", "y", "z" };

        /// <summary>
        /// These lists hold raw values between ReadMapParametersFromPlyFile and
        /// SetParametersFromPlyFile, and they are null until the first read is configured.
        /// </summary>
        private List<double> m_PlyFileFirstEdges;
        private List<uint>   m_PlyFileBinCounts;
        private List<double> m_PlyFileCubeSize;
        private List<uint>   m_PlyFilePopulatedThreshold;
        private List<double> m_PlyFileScanStartTime;

        #endregion // Fields
    }
}
