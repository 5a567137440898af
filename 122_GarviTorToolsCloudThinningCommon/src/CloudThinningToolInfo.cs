/*
 * Supplies the application title and the product identifiers that ApplicationLicenceInfo requires
 * for its two licensing schemes.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.CloudThinning.Common
{
    public class CloudThinningToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Cloud Thinning Tool";
        
        public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.CloudThinning;

        public override VelnonorLicensing.ProductDescription VelnonorProductDescription =>
            VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
