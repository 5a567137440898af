/*
 * Describes the tool to the licensing layer by overriding ApplicationLicenceInfo members with its
 * title and the product entries of two licensing schemes.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.TransformFileData.Common
{
    public class TransformFileDataInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Transform File Data Tool";
        public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.TRANSFORM_FILE_DATA;
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
