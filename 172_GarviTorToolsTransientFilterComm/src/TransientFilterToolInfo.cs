using VelnonorLicensing = GarviTor.Licensing.Utilities.VelnonorLicensing;
using WibuLicensing = GarviTor.Licensing.Utilities.WibuLicensing;
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.TransientFilter.Common
{
    /// <summary>
    ///     A class which contains key licensing properties of the Transient Filter Tool
    /// </summary>
    public class TransientFilterToolInfo : ApplicationLicenceInfo
    {
        /// <inheritdoc />
        public override string ApplicationTitle => "GarviTor Transient Filter Tool";

        /// <inheritdoc />
        public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.TransientFilterTool;

        /// <inheritdoc />
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription =>
            VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
