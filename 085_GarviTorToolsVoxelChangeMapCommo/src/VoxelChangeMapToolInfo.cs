/*
 * Supplies the voxel change map tool's licensing details by overriding the base class's title,
 * product value and product description members.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;
namespace GarviTor.Tools.VoxelChangeMap.Common;

public class VoxelChangeMapToolInfo : ApplicationLicenceInfo
{
    public override string ApplicationTitle => "GarviTor Voxel Change Map Tool";
    public override Product WibuProduct => Product.VoxelChangeMapTool;
    /// <summary>
    /// Expression-bodied, so the latest scene product description is fetched anew on every read
    /// rather than cached.
    /// </summary>
    public override VelnonorLicensing.ProductDescription VelnonorProductDescription
        => VelnonorLicensing.GetLatestSceneProductDescription();
}
