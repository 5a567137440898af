using System.ComponentModel;

namespace GarviTor.VoxelMaps
{
    /// <summary>
    /// Defines whether the voxel space is 3D or 2D based - i.e. NOT ZBinCount = 1
    /// </summary>
    public enum GridType
    {
        /// <summary>
        /// Description text is the display label for each grid kind.
        /// </summary>
        [Description("3D")]
        ThreeD,

        [Description("2D")]
        TwoD
    }
}
