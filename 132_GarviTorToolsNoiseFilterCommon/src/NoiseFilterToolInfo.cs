/*
 * Supplies licensing details for the noise filter: display title, product identifier and product
 * description; NoiseFilterProcessor hands an instance to its licensed base class.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.NoiseFilter.Common
{
    public class NoiseFilterToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Noise Filter Tool";
        public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.NoiseFilterTool;
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
