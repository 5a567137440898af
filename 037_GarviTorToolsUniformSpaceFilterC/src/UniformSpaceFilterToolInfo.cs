using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.VelnonorLicensing;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Tools.UniformSpaceFilter.Common
{
    /// <summary>
    /// Licensing identity for this tool: its title, the Wibu product and the VELNONOR product
    /// description.
    /// </summary>
    public class UniformSpaceFilterToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Uniform Space Filter Tool";
        public override Product WibuProduct => Product.eFarosceneVoxelUniformFilter;
        public override ProductDescription VelnonorProductDescription => GetLatestSceneProductDescription();
    }
}
