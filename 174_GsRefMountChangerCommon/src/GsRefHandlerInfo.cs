/*
 * Supplies the licence details for the GS-Ref file handler tool: its title, its Wibu product and
 * the latest scene product description from VelnonorLicensing.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GsRefMountChanger.Common
{
    public class GsRefHandlerInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GS-Ref File Handler Tool";
        public override Product WibuProduct => Product.GsRefHandler;
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
