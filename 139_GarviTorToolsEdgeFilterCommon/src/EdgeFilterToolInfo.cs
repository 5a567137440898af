/*
 * Supplies the licensing details for the edge filter tool: its title, its Wibu product, and its
 * Velnonor product description.
 */
namespace GarviTor.Tools.EdgeFilter.Common
{
    using GarviTor.Licensing.Utilities;
    using static GarviTor.Licensing.Utilities.WibuLicensing;
    using static GarviTor.Licensing.Utilities.VelnonorLicensing;

    public class EdgeFilterToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => @"GarviTor Edge Filter Tool";

        public override Product WibuProduct => Product.EdgeFilter;

        public override ProductDescription VelnonorProductDescription => GetLatestSceneProductDescription();
    }
}
