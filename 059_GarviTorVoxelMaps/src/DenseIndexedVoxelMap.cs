using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial;

namespace GarviTor.VoxelMaps
{
    /// <summary>
    /// Base class for dense data voxels maps that provide direct access to underlying cloud points index lists.
    /// </summary>
    public abstract class DenseIndexedVoxelMapBase : CloudBasedVoxelMap
    {
        /// <summary>
        /// Keys are combined voxel indices and values are the indices of the cloud points inside
        /// that voxel; only voxels that received a point get a key.
        /// </summary>
        public SortedList<ulong, List<int>> MapData { get; private set; }

        protected double m_XIndexScalar = 1.0;
        protected double m_YIndexScalar = 1.0;
        protected double m_ZIndexScalar = 1.0;

        /// <summary>
        /// Reciprocals of the index scalars, filled in by ProcessData after CalculateScalars so
        /// that decoding multiplies instead of divides.
        /// </summary>
        protected double m_XIndexScalarInv;
        protected double m_YIndexScalarInv;
        protected double m_ZIndexScalarInv;

        /// <summary>
        /// The key must be unique per (x, y, z) and decodable by XYZFromCombined, so both must use
        /// the same axis order and scalars.
        /// </summary>
        public abstract ulong CombinedIndex(int x, int y, int z);

        public abstract void XYZFromCombined(ulong combinedIndex, out uint x, out uint y, out uint z);

        protected abstract void CalculateScalars();

        /// <summary>
        /// Ctor - list of cloud points to voxelise - setting cube size and populated threshold value.
        /// </summary>
        public DenseIndexedVoxelMapBase(List<PointCloudPoint> pointCloudPoints, double cubeSize, uint populatedThreshold, double scanStartTime = 0) : base(pointCloudPoints, cubeSize, populatedThreshold, scanStartTime)
        {
            InitialiseMap(pointCloudPoints.Count);
        }

        /// <summary>
        /// Ctor - list of cloud points to voxelise - setting cube size and populated threshold value.
        /// </summary>
        public DenseIndexedVoxelMapBase(IXYZToBeVoxelised pointCloudPoints, double cubeSize, uint populatedThreshold, double scanStartTime = 0) : base(pointCloudPoints, cubeSize, populatedThreshold, scanStartTime)
        {
            InitialiseMap(pointCloudPoints.Count);
        }

        const int s_FractionOfPointsInCapacity = 4;

        private void InitialiseMap(int pointCount)
        {
            // Initial capacity is a quarter of the point count, e.g. 1000 points reserve 250 keys;
            // the list still grows past this.
            MapData = new SortedList<ulong, List<int>>(pointCount / s_FractionOfPointsInCapacity);
        }
        
        /// <summary>
        /// Is Voxel with the given index populated? 
        /// </summary>
        /// <param name="x">The x index</param>
        /// <param name="y">The y index</param>
        /// <param name="z">The z index</param>
        public override bool IsVoxelPopulated(int x, int y, int z)
        {
            // Any failure while building the key or reading the list is reported as not populated
            // rather than thrown.
            try {
                var comboIndex = CombinedIndex(x, y, z);
                if (MapData.ContainsKey(comboIndex)) {
                    var indexList = MapData[comboIndex];
                    if (indexList == null) {
                        return false;
                    }
                    // Populated means at least PopulatedThreshold point indices, so a threshold of
                    // zero makes every stored voxel populated.
                    return !(indexList.Count() < PopulatedThreshold);
                }
            }
            catch {
                // Ignore
            }
            return false;
        }

        /// <summary>
        /// The number of populated voxels - i.e. count of index lists where count >= PopulatedThreshold
        /// </summary>
        public int CountPopulatedVoxels()
        {
            int populatedCount = 0;
            try {
                foreach (var mapItem in MapData)
                {
                    if (mapItem.Value != null &&
                        mapItem.Value.Count() >= PopulatedThreshold) {
                        populatedCount++;
                    }
                }
            }
            catch {
                // Ignore
            }
            return populatedCount;
        }

        /// <summary>
        /// Returns false with a message on empty input or zero bin counts or cube size; otherwise
        /// fills MapData and returns true.
        /// </summary>
        public override bool ProcessData(out string errorMessage)
        {
            errorMessage = "";
            if (PointsToVoxelise.IsEmpty) {
                errorMessage = "No cloud data to process.";
                return false;
            }

            if (XBinCount == 0 || YBinCount == 0 ||
                ZBinCount == 0 || CubeSize < Double.Epsilon) {
                errorMessage = "Invalid voxel parameters - cannot process.";
                return false;
            }

            int pointCount = PointsToVoxelise.Count;

            // Scalars depend on the bin counts, so they must be recalculated here before any key
            // is built and before their inverses are taken.
            CalculateScalars();
            m_XIndexScalarInv = 1.0 / m_XIndexScalar;
            m_YIndexScalarInv = 1.0 / m_YIndexScalar;
            m_ZIndexScalarInv = 1.0 / m_ZIndexScalar;

            for (int i = 0; i < pointCount; ++i) {
                int xIndex, yIndex, zIndex;
                // Only points that AddPointToVoxel accepts are stored, each under the key of the
                // voxel it returned.
                if (AddPointToVoxel(i, out xIndex, out yIndex, out zIndex)) {
                    var combId = CombinedIndex(xIndex, yIndex, zIndex);
                    if (!MapData.ContainsKey(combId)) {
                        MapData.Add(combId, new List<int>());
                    }
                    // Point indices are appended in cloud order, so each list is sorted ascending
                    // after one run.
                    MapData[combId].Add(i);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Dense data voxels map that provides direct access to underlying cloud points index lists.
    /// </summary>
    public class DenseIndexedVoxelMap : DenseIndexedVoxelMapBase
    {
        /// <summary>
        /// Ctor - list of cloud points to voxelise - setting cube size and populated threshold value.
        /// </summary>
        public DenseIndexedVoxelMap(List<PointCloudPoint> pointCloudPoints, double cubeSize, uint populatedThreshold, double scanStartTime = 0)
            : base(pointCloudPoints, cubeSize, populatedThreshold, scanStartTime) { }
        /// <summary>
        /// Ctor - list of cloud points to voxelise - setting cube size and populated threshold value.
        /// </summary>
        public DenseIndexedVoxelMap(IXYZToBeVoxelised pointCloudPoints, double cubeSize, uint populatedThreshold, double scanStartTime = 0)
            : base(pointCloudPoints, cubeSize, populatedThreshold, scanStartTime) { }

        public override ulong CombinedIndex(int x, int y, int z)
        {
            // X varies fastest: with 10 X bins and 20 Y bins, (3, 2, 1) gives 1*200 + 2*10 + 3 =
            // 223.
            return (ulong)(z * m_ZIndexScalar + y * m_YIndexScalar + x);
        }
        public override void XYZFromCombined(ulong combinedIndex, out uint x, out uint y, out uint z)
        {
            // Decoding peels off z, then y, then x by multiplying with the inverse scalars and
            // truncating; 223 gives z 1, remainder 23, y 2, x 3.
            z = (uint)(combinedIndex * m_ZIndexScalarInv);
            if ((z + 1) * m_ZIndexScalar <= combinedIndex) { z++; }
            var remainder = combinedIndex - (z * m_ZIndexScalar);
            y = (uint)(remainder * m_YIndexScalarInv);
            if ((y + 1) * m_YIndexScalar <= remainder) { y++; }
            remainder -= (y * m_YIndexScalar);
            x = (uint)(remainder);
        }

        protected override void CalculateScalars()
        {
            // The double cast on the Z scalar keeps XBinCount * YBinCount from overflowing in
            // integer arithmetic.
            m_YIndexScalar = XBinCount;
            m_ZIndexScalar = ((double)XBinCount * YBinCount);
        }
    }

    /// <summary>
    /// Dense data voxels map that provides direct access to underlying cloud points index lists.
    /// </summary>
    public class DenseIndexedVoxelMapXYZ : DenseIndexedVoxelMapBase
    {
        /// <summary>
        /// Ctor - list of cloud points to voxelise - setting cube size and populated threshold value.
        /// </summary>
        public DenseIndexedVoxelMapXYZ(List<PointCloudPoint> pointCloudPoints, double cubeSize, uint populatedThreshold, double scanStartTime = 0)
                : base(pointCloudPoints, cubeSize, populatedThreshold, scanStartTime) { }
        /// <summary>
        /// Ctor - list of cloud points to voxelise - setting cube size and populated threshold value.
        /// </summary>
        public DenseIndexedVoxelMapXYZ(IXYZToBeVoxelised pointCloudPoints, double cubeSize, uint populatedThreshold, double scanStartTime = 0)
            : base(pointCloudPoints, cubeSize, populatedThreshold, scanStartTime) { }

        public override ulong CombinedIndex(int x, int y, int z)
        {
            // Z varies fastest: with 20 Y bins and 10 Z bins, (1, 2, 3) gives 1*200 + 2*10 + 3 =
            // 223.
            return (ulong)(x * m_XIndexScalar + y * m_YIndexScalar + z);
        }
        public override void XYZFromCombined(ulong combinedIndex, out uint x, out uint y, out uint z)
        {
            x = (uint)(combinedIndex * m_XIndexScalarInv);
            if ((x + 1) * m_XIndexScalar <= combinedIndex) { x++; }
            var remainder = combinedIndex - (x * m_XIndexScalar);
            y = (uint)(remainder * m_YIndexScalarInv);
            if ((y + 1) * m_YIndexScalar <= remainder) { y++; }
            remainder -= (y * m_YIndexScalar);
            z = (uint)(remainder);
        }

        public ulong CombinedIndex(uint x, uint y, uint z)
        {
            return (ulong)(x * m_XIndexScalar + y * m_YIndexScalar + z);
        }

        /// <summary>
        /// Is Voxel with the given index populated? 
        /// </summary>
        /// <param name="x">The x index</param>
        /// <param name="y">The y index</param>
        /// <param name="z">The z index</param>
        public bool IsVoxelPopulated(uint x, uint y, uint z)
        {
            try
            {
                var comboIndex = CombinedIndex(x, y, z);
                if (MapData.ContainsKey(comboIndex)) {
                    var indexList = MapData[comboIndex];
                    if (indexList == null) {
                        return false;
                    }
                    return !(indexList.Count() < PopulatedThreshold);
                }
            }
            catch {
                // Ignore
            }
            return false;
        }

        /// <summary>
        /// Returns the stored list itself when the voxel has points, so changes to it alter the
        /// map; otherwise a new empty list.
        /// </summary>
        public List<int> CloudIndicesInVoxel(uint x, uint y, uint z)
        {
            try
            {
                var comboIndex = CombinedIndex(x, y, z);
                if (MapData.ContainsKey(comboIndex))
                {
                    return MapData[comboIndex];
                }
            }
            catch 
            {
                // Ignore
            }
            return new List<int>();
        }

        protected override void CalculateScalars()
        {
            // X scalar is ZBinCount * YBinCount and Y scalar is ZBinCount, matching the z-fastest
            // order of CombinedIndex.
            m_XIndexScalar = (double)ZBinCount * YBinCount;
            m_YIndexScalar = (double)ZBinCount;
        }
    }
}
