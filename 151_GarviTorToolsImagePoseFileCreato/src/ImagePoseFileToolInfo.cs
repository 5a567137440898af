/*
 * Supplies licence metadata for the image pose file tool: its display title, its Wibu licensing
 * product and a Velnonor product description taken from the latest scene product description.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.ImagePoseFileCreator.Common
{
    public class ImagePoseFileToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Image Pose File Creator Tool";

        public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.ImagePoseFileCommandLine_ImagePoseFileCreator;

        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
