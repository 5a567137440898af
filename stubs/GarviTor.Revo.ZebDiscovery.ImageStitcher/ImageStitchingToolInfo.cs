// Licence details of the ZEB Discovery image stitcher tool, kept with the stand-in engine whose
// assembly the tool takes it from.
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Revo.ZebDiscovery.ImageStitcher
{
    public class ImageStitchingToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor ZEB Discovery Image Stitcher Tool";
        public override Product WibuProduct => Product.ZebBpImageAligner_Discovery_Connect;
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
