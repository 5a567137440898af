/*
 * Supplies the licensing details for the range filter: its title and the product identifiers.
 * RangeFilter's constructor passes this to its base class.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.RangeFiltering.Common
{
    public class RangeFilterToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Range Filter Tool";

        public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.SceneRangeFilterTool;

        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
