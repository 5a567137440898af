using GarviTor.Licensing.Utilities;
using WibuLicensing = GarviTor.Licensing.Utilities.WibuLicensing;
using VelnonorLicensing = GarviTor.Licensing.Utilities.VelnonorLicensing;

namespace GarviTor.Tools.ExtractUserEvents.Common
{
    /// <summary>
    /// Licensing description for this tool, supplying the title, Wibu product and Velnonor product
    /// description that the shared licence handling checks.
    /// </summary>
    public class ExtractUserEventsInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle
        {
            get { return "GarviTor Extract User Events Tool"; }
        }

        public override WibuLicensing.Product WibuProduct
        {
            get { return WibuLicensing.Product.ExtractUserEvents; }
        }

        public override VelnonorLicensing.ProductDescription VelnonorProductDescription
        {
            // Always resolves to the latest Scene product description rather than a fixed one.
            get { return VelnonorLicensing.GetLatestSceneProductDescription(); }
        }
    }
}
