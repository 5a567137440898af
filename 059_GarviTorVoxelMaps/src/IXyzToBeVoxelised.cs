/*
 * Exposes points to voxelise by position index, so voxel maps can read coordinates without needing
 * a concrete point list type.
 */
namespace GarviTor.VoxelMaps
{
    using Spatial;
    /// <summary> Indexer </summary>
    public interface IXYZToBeVoxelised
    {
        int Count { get; }
        bool IsEmpty { get; }
        ThreeDRange Extents { get; }

        double XAtIndex(int i);
        double YAtIndex(int i);
        double ZAtIndex(int i);

        void ClearPoints();
    }
}
