using GarviTor.Licensing.Utilities;
using WibuLicensing = GarviTor.Licensing.Utilities.WibuLicensing;
using VelnonorLicensing = GarviTor.Licensing.Utilities.VelnonorLicensing;

namespace GarviTor.Tools.ExtractTargets.Common
{
    /// <summary>
    /// Licence details for this tool: its title, Wibu product and Velnonor product description.
    /// </summary>
    public class ExtractTargetsToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle { get; } = "GarviTor Extract Targets Tool";
        public override WibuLicensing.Product WibuProduct { get; } = WibuLicensing.Product.ExtractTargetsTool;
        /// <summary>
        /// Evaluated on every access rather than stored once.
        /// </summary>
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription =>
            VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
