using GarviTor.Licensing.Utilities;
using WPClientAccess = GarviTor.Licensing.Utilities.WibuLicensing.Product;

namespace GarviTor.Tools.FloorFinder.Common
{
    /// <summary>
    /// Licence details for the floor finder tool, tying its title to its Wibu product and its Velnonor
    /// product description.
    /// </summary>
    public class FloorFinderToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Floor Finder Tool";
        public override WPClientAccess WibuProduct => WPClientAccess.FloorFinderTool;
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
