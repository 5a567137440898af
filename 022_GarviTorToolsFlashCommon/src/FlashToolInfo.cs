/*
 * Supplies the licensing metadata for the flash tool: a fixed title, its licensing product
 * identifier and the latest scene product description from VelnonorLicensing.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.VelnonorLicensing;

namespace GarviTor.Tools.Flash.Common
{

    public class FlashToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Flash Tool";
        public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.GarviTorFlashTool;
        public override ProductDescription VelnonorProductDescription =>
            GarviTor.Licensing.Utilities.VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
