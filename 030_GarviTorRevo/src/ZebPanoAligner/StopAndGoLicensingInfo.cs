/*
 * Supplies licensing settings for the stop and go sync application, like the pano matcher's except
 * for its title and its use of the shared connect product as its Wibu product.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Revo.ZebPanoAligner
{
    public class StopAndGoLicensingInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "Stop and Go Sync";

        public override Product WibuProduct => CommonPanoLicensingInfo.WibuConnectProduct;

        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
