/*
 * Supplies the matcher tool's licensing details: a fixed title, a fixed product enum value, and a
 * scene product description fetched again on every property read.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.ConstellationMatcher.Common;

public class ConstellationMatcherInfo : ApplicationLicenceInfo
{
    public override string ApplicationTitle => "GarviTor Constellation Matcher Tool";

    public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.ConstellationMatchingTool;

    public override VelnonorLicensing.ProductDescription VelnonorProductDescription =>
        VelnonorLicensing.GetLatestSceneProductDescription();
}
