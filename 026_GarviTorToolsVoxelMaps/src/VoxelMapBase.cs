/*
 * Holds the grid description shared by every voxel map: the first edge and bin count per axis, the
 * cube size, the populated threshold and a scan start time. It moves that description to and from
 * a PlyFile as five small elements. Writing is a single call, AddMapParametersToPlyFile, made
 * before the header is written. Reading takes two steps around the caller's own read pass:
 * ReadMapParametersFromPlyFile registers private lists as targets, the caller runs
 * ReadRequestedData, and SetParametersFromPlyFile checks the list sizes and copies the values into
 * the properties. Subclasses supply IsVoxelPopulated to decide whether a cell counts as populated.
 */
using System.Collections.Generic;
using System.IO;
using GarviTor.Utilities.FileHandling;
using GarviTor.Spatial.PLYFiles;

namespace GarviTor.Tools.VoxelMaps
{
    public abstract class VoxelMapBase
    {
        protected const string s_VoxelFirstEdgesPlyElement = "VoxelFirstEdges";
        protected const string s_VoxelCountsPlyElement = "VoxelCounts";
        protected const string s_VoxelSizePlyElement = "VoxelSize";
        protected const string s_VoxelSizePlyProperty = "size";
        protected const string s_DensityPlyElement = "Density";
        protected const string s_DensityThresholdPlyProperty = "threshold";
        protected const string s_ScanStartTimePlyElement = "ScanStart";
        protected const string s_ScanStartTimePlyProperty = "time";
        protected const string s_VoxelContentsPlyElement = "VoxelContents";
        protected const string s_VoxelContentPopulatedPlyProperty = "populated";
        protected const string s_VoxelContentIndicesPlyProperty = "indices";
        /// <summary>
        /// First edges and bin counts each use one element with these three properties, one value
        /// per axis.
        /// </summary>
        protected static readonly List<string> s_XYZPlyProperty = new List<string> { "x", "y", "z" };


        public uint XBinCount { get; protected set; }
        public double XFirstEdge { get; protected set; }
        public uint YBinCount { get; protected set; }
        public double YFirstEdge { get; protected set; }
        public uint ZBinCount { get; protected set; }
        public double ZFirstEdge { get; protected set; }
        public double CubeSize { get; protected set; }
        public uint PopulatedThreshold { get; protected set; }
        /// <summary>
        /// Optional when loading. If a file has no ScanStart element, the current value is kept.
        /// </summary>
        public double ScanStartTime { get; protected set; }

        public static ushort[] Black { get; } = new ushort[] { 0, 0, 0 };
        public static ushort[] Grey { get; } = new ushort[] { 145, 145, 145 };
        public static ushort[] Green { get; } = new ushort[] { 85, 255, 85 };
        public static ushort[] Blue { get; } = new ushort[] { 130, 200, 220 };
        public static ushort[] Red { get; } = new ushort[] { 255, 0, 0 };

        // these are used to store from the ply file - then validated and loaded later
        private List<double> m_PlyFileFirstEdges;
        private List<uint> m_PlyFileBinCounts;
        private List<double> m_PlyFileCubeSize;
        private List<uint> m_PlyFilePopulatedThreshold;
        private List<double> m_PlyFileScanStartTime;


        public VoxelMapBase() { }

        public abstract bool IsVoxelPopulated(int x, int y, int z);

        /// <summary>
        /// Compares the grid and threshold with exact equality, including the double edges and cube
        /// size. ScanStartTime is ignored.
        /// </summary>
        public bool ProcessingParametersAreEqual(VoxelMapBase other)
        {
            return XBinCount == other.XBinCount &&
                   XFirstEdge == other.XFirstEdge &&
                   YBinCount == other.YBinCount &&
                   YFirstEdge == other.YFirstEdge &&
                   ZBinCount == other.ZBinCount &&
                   ZFirstEdge == other.ZFirstEdge &&
                   CubeSize == other.CubeSize &&
                   PopulatedThreshold == other.PopulatedThreshold;
        }

        // below here handles adding (write) or reading from a given ply file instance - cannot process empty or false data etc, and must call 
        // SetParametersFromPlyFile at the end of the read processes then 

        public bool AddMapParametersToPlyFile(PlyFile plyFile, out string errorMessage)
        {
            // Each element is added in turn, and the first failure returns with PlyFile's message.
            // Elements already added stay in plyFile.
            errorMessage = "";

            List<double> firsEdgeList = new List<double>() { XFirstEdge, YFirstEdge, ZFirstEdge };
            var result = plyFile.AddElementProperties(s_VoxelFirstEdgesPlyElement, s_XYZPlyProperty, firsEdgeList, ref errorMessage);
            if (!result) { return result; }

            List<uint> binCountList = new List<uint>() { XBinCount, YBinCount, ZBinCount };
            result = plyFile.AddElementProperties(s_VoxelCountsPlyElement, s_XYZPlyProperty, binCountList, ref errorMessage);
            if (!result) { return result; }

            List<double> sizeList = new List<double>() { CubeSize };
            result = plyFile.AddElementProperties(s_VoxelSizePlyElement, s_VoxelSizePlyProperty, sizeList, ref errorMessage);
            if (!result) { return result; }

            List<uint> densityList = new List<uint> { PopulatedThreshold };
            result = plyFile.AddElementProperties(s_DensityPlyElement, s_DensityThresholdPlyProperty, densityList, ref errorMessage);
            if (!result) { return result; }

            List<double> scanStartList = new List<double> { ScanStartTime };
            result = plyFile.AddElementProperties(s_ScanStartTimePlyElement, s_ScanStartTimePlyProperty, scanStartList, ref errorMessage);
            if (!result) { return result; }

            return true;
        }


        public bool ReadMapParametersFromPlyFile(PlyFile plyFile, out string errorMessage)
        {
            // The lists are recreated on each call, so values from an earlier read are not carried
            // over. Nothing is read here; the lists are only registered with plyFile as targets.
            m_PlyFileFirstEdges = new List<double>();
            m_PlyFileBinCounts = new List<uint>();
            m_PlyFileCubeSize = new List<double>();
            m_PlyFilePopulatedThreshold = new List<uint>();
            m_PlyFileScanStartTime = new List<double>();

            var result = plyFile.ConfigureReadOfPropertiesFromElement(s_VoxelFirstEdgesPlyElement, s_XYZPlyProperty, m_PlyFileFirstEdges, out errorMessage);
            if (!result) { return result; }

            result = plyFile.ConfigureReadOfPropertiesFromElement(s_VoxelCountsPlyElement, s_XYZPlyProperty, m_PlyFileBinCounts, out errorMessage);
            if (!result) { return result; }

            result = plyFile.ConfigureReadOfPropertiesFromElement(s_VoxelSizePlyElement, s_VoxelSizePlyProperty, m_PlyFileCubeSize, ref errorMessage);
            if (!result) { return result; }

            result = plyFile.ConfigureReadOfPropertiesFromElement(s_DensityPlyElement, s_DensityThresholdPlyProperty, m_PlyFilePopulatedThreshold, ref errorMessage);
            if (!result) { return result; }

            result = plyFile.ConfigureReadOfPropertiesFromElement(s_ScanStartTimePlyElement, s_ScanStartTimePlyProperty, m_PlyFileScanStartTime, ref errorMessage);
            if (!result) { return result; }

            return true;
        }

        public bool SetParametersFromPlyFile(out string errorMessage)
        {
            errorMessage = "";

            // Edges and bin counts need exactly three values, and size and threshold exactly one.
            // Otherwise nothing is copied and false is returned. Calling this before
            // ReadMapParametersFromPlyFile finds the lists null and fails the same way.
            if (m_PlyFileFirstEdges == null || m_PlyFileFirstEdges.Count != 3 ||
                m_PlyFileBinCounts == null || m_PlyFileBinCounts.Count != 3 ||
                m_PlyFileCubeSize == null || m_PlyFileCubeSize.Count != 1 ||
                m_PlyFilePopulatedThreshold == null || m_PlyFilePopulatedThreshold.Count != 1)
            {
                return false;
            }

            XFirstEdge = m_PlyFileFirstEdges[0];
            YFirstEdge = m_PlyFileFirstEdges[1];
            ZFirstEdge = m_PlyFileFirstEdges[2];
            XBinCount = m_PlyFileBinCounts[0];
            YBinCount = m_PlyFileBinCounts[1];
            ZBinCount = m_PlyFileBinCounts[2];
            CubeSize = m_PlyFileCubeSize[0];
            PopulatedThreshold = m_PlyFilePopulatedThreshold[0];
            if (m_PlyFileScanStartTime != null && m_PlyFileScanStartTime.Count == 1)
            {
                ScanStartTime = m_PlyFileScanStartTime[0];
             }

            return true;
        }

        // convenience method to remove herd of using tags from subclasses
        protected bool LoadMapParametersOnly(string filePath, out string errorMessage)
        {
            if (!FileUtilities.ValidateFileForReading(filePath, "Voxel Map File", out errorMessage))
            {
                return false;
            }

            // have to keep the file handle open throughout the whole we are reading various byte sections at 
            // different parts of the processes
            using (FileStream plyReadStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                PlyFile plyFile = new PlyFile(plyReadStream);
                if (!string.IsNullOrEmpty(plyFile.HeaderReadError))
                {
                    errorMessage = plyFile.HeaderReadError;
                    return false;
                }

                if (!ReadMapParametersFromPlyFile(plyFile, out errorMessage))
                {
                    return false;
                }

                // Only the parameter targets are registered before this read, so this call stores
                // no voxel data.
                if (!plyFile.ReadRequestedData(ref errorMessage))
                {
                    return false;
                }

                if (!SetParametersFromPlyFile(out errorMessage))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
