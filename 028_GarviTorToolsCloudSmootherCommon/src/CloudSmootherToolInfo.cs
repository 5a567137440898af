/*
 * Supplies the cloud smoother's licensing identity: a fixed application title, the
 * CloudSmootherTool value for WibuProduct and, for VelnonorProductDescription, whatever
 * VelnonorLicensing.GetLatestSceneProductDescription returns, fetched anew on each read.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.CloudSmoother.Common
{
    public class CloudSmootherToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle
        {
            get
            {
                return "GarviTor Cloud Smoother Tool";
            }
        }

        public override GarviTor.Licensing.Utilities.WibuLicensing.Product WibuProduct
        {
            get
            {
                return GarviTor.Licensing.Utilities.WibuLicensing.Product.CloudSmootherTool;
            }
        }

        public override GarviTor.Licensing.Utilities.VelnonorLicensing.ProductDescription VelnonorProductDescription
        {
            get
            {
                return VelnonorLicensing.GetLatestSceneProductDescription();
            }
        }
    }
}
