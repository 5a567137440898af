/*
 * Supplies licensing settings for the pano image matcher: a fixed title, the shared hub product as
 * its Wibu product, and whatever GetLatestSceneProductDescription returns for Velnonor licensing.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;
using System.Collections.Generic;

namespace GarviTor.Revo.ZebPanoAligner
{
    public class PanoLicensingInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "Zeb Pano Image Matcher";

        public override Product WibuProduct => CommonPanoLicensingInfo.WibuHubProduct;

        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
        private readonly List<Product> m_AllWibuProducts = new List<Product> { CommonPanoLicensingInfo.WibuHubProduct, CommonPanoLicensingInfo.WibuConnectProduct };
    }
}
