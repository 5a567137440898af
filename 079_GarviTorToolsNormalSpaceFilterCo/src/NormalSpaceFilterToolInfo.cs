/*
 * Gives the title, licensing product and product description that the processor passes to its base
 * classifier through the NormalSpaceFilterToolInfo it constructs.
 */
using GarviTor.Licensing.Utilities;
using Product = GarviTor.Licensing.Utilities.WibuLicensing.Product;

namespace GarviTor.Tools.NormalSpaceFilter.Common
{
    public class NormalSpaceFilterToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Non-Uniform Space Filter Tool";

        public override Product WibuProduct => Product.NormalSpaceFilter;

        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
