/*
 * Supplies the application title, licence product and licence product description; the description
 * is fetched again on every read.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.A2CViewer.CommonWPF;

public class ToolInfo : ApplicationLicenceInfo
{
    public override string ApplicationTitle => "GarviTor  Tool";

    public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.GPS_Fusion;

    public override VelnonorLicensing.ProductDescription VelnonorProductDescription =>
        VelnonorLicensing.GetLatestSceneProductDescription();
}
