using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.VelnonorLicensing;

namespace GarviTor.Tools.AdjustToControl.Common
{
    /// <summary>
    /// Licence description for the rigid variant; it shares the Wibu product and Velnonor product
    /// description with the other tool and differs only in its title.
    /// </summary>
    public class RigidAdjustToControlToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Rigid Adjust To Control Tool";

        public override GarviTor.Licensing.Utilities.WibuLicensing.Product WibuProduct => GarviTor.Licensing.Utilities.WibuLicensing.Product.AdjustToControl;

        public override ProductDescription VelnonorProductDescription => GetLatestSceneProductDescription();
    }

    /// <summary>
    /// Licence description for the general tool; only the title distinguishes it from the rigid
    /// variant.
    /// </summary>
    public class AdjustToControlToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Adjust To Control Tool";

        public override GarviTor.Licensing.Utilities.WibuLicensing.Product WibuProduct => GarviTor.Licensing.Utilities.WibuLicensing.Product.AdjustToControl;

        public override ProductDescription VelnonorProductDescription => GetLatestSceneProductDescription();
    }
}
