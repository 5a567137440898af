/*
 * Supplies the licensing metadata for the filter tool: its display title and the product
 * identifiers that the two licensing systems check.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.SORFilter.Common
{
    public class SORFilterToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor SOR Filter Tool";

        public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.SORFilterSync;

        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
