namespace GarviTor.VoxelMaps
{
    /// <summary>
    /// Store the point value and index for use in a voxelised point.
    /// </summary>
    public class SelectedPointData
    {
        // Data value of the point (e.g. GPS time).
        public double DataValue { get; set; }

        // Index to store the original point in the cloud.
        public int Index { get; set; }

        /// <summary>
        /// Constructor taking DataValue and index.
        /// </summary>
        /// <param name="dataValue">Data value e.g. GPS time</param>
        /// <param name="index">Index to original point</param>
        public SelectedPointData(double dataValue, int index)
        {
            // Mutable class version; the struct below is the read-only value-type version.
            DataValue = dataValue;
            Index = index;
        }
    }

    /// <summary>
    /// Store the point value and index for use in a voxelised point.
    /// </summary>
    public struct ImmutableSelectedPointData
    {
        // Data value of the point (e.g. GPS time).
        public double DataValue { get; }

        // Index to store the original point in the cloud.
        public int Index { get; }

        /// <summary>
        /// Constructor taking DataValue and index.
        /// </summary>
        /// <param name="dataValue">Data value e.g. GPS time</param>
        /// <param name="index">Index to original point</param>
        public ImmutableSelectedPointData(double dataValue, int index)
        {
            DataValue = dataValue;
            Index = index;
        }
    }
}
