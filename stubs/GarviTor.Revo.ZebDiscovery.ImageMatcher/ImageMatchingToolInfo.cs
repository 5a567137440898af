// Licence details of the ZEB Discovery image matcher tool, kept with the stand-in engine whose
// assembly the tool takes it from.
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Revo.ZebDiscovery.ImageMatcher
{
    public class ImageMatchingToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor ZEB Discovery Image Matcher Tool";
        public override Product WibuProduct => Product.ZebBpImageAligner_Discovery_Connect;
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
