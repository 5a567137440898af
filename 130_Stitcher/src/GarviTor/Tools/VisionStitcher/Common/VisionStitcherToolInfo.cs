/*
 * Supplies the licensing identity of the vision stitcher tool: its title, its Wibu product code
 * and the latest Velnonor scene product description.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Tools.VisionStitcher.Common
{
    public class VisionStitcherToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Vision Stitcher Tool";
        public override Product WibuProduct => Product.VISIONSTITCHER;
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
