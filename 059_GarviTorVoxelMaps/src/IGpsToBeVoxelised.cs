namespace GarviTor.VoxelMaps
{
    /// <summary> Indexer </summary>
    public interface IGpsToBeVoxelised
    {
        /// <summary>
        /// Returns the GPS value for the point at the same index as the XYZ accessors use.
        /// </summary>
        double GpsAtIndex(int i);
    }
}
