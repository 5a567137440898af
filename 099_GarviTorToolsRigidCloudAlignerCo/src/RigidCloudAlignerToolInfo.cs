namespace GarviTor.Tools.RigidCloudAligner.Common;

using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;



public class RigidCloudAlignerToolInfo : ApplicationLicenceInfo
{

    public override string ApplicationTitle => "GarviTor Rigid Cloud Aligner Tool";


    /// <summary>
    /// Wibu licensing checks look up this product entry.
    /// </summary>
    public override Product WibuProduct => Product.RigidCloudAlignerTool;

    /// <summary>
    /// Velnonor checks use the latest scene product description, not an entry specific to this
    /// tool.
    /// </summary>
    public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
}
