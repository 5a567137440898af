using GarviTor.Licensing.Utilities;

namespace GarviTor.ZEB.ZEBLocate.Common
{
    /// <summary>
    /// The title and licensed product of the ZEB Locate tool (GPS fusion of a ZEB trajectory).
    /// </summary>
    public class LocateToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle { get { return "GarviTor ZEB Locate"; } }
        public override WibuLicensing.Product WibuProduct { get { return WibuLicensing.Product.GPS_Fusion; } }
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription { get { return VelnonorLicensing.GetLatestSceneProductDescription(); } }
    }
}
