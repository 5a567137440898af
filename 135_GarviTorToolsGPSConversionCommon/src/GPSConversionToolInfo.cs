/*
 * Supplies the licensing base class with this tool's fixed title, its licensing product entry and
 * a scene product description fetched through Velnonor licensing.
 */
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.GPSConversion.Common
{
    public class GPSConversionToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle { get { return "GarviTor GPS Conversion Tool"; } }
        public override WibuLicensing.Product WibuProduct { get { return WibuLicensing.Product.Gps_Conversion_Tool; } }
        /// <summary>
        /// The getter calls the licensing method each time the property is read, so the result is
        /// not cached.
        /// </summary>
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription { get { return VelnonorLicensing.GetLatestSceneProductDescription(); } }
    }
}
