/*
 * Supplies the licensing base class with this tool's display title and the product identifiers its
 * licence checks use.
 */
using GarviTor.Licensing.Utilities;

namespace StaticCloud.Common;

public class StaticCloudToolInfo : ApplicationLicenceInfo
{
    public override string ApplicationTitle => "Static Cloud Extractor Tool";

    public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();

    public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.SceneStaticCloudTool;
}
