/*
 * Supplies the licensing details for the static point finder tool: a fixed title, its Wibu product
 * identifier and the latest Velnonor scene product description. Program's constructor passes an
 * instance of this class to its base.
 */
using GarviTor.Licensing.Utilities;
namespace GarviTor.Tools.StaticPointFinder.Tool
{
    public class StaticPointFinderToolInfo : ApplicationLicenceInfo
    {
        #region Overrides

        public override string ApplicationTitle
        {
            get { return "GarviTor Static Point Finder Tool"; }
        }

        public override WibuLicensing.Product WibuProduct
        {
            get { return WibuLicensing.Product.StaticPointFinderTool; }
        }

        public override VelnonorLicensing.ProductDescription VelnonorProductDescription
        {
            get { return VelnonorLicensing.GetLatestSceneProductDescription(); }
        }
        #endregion
    }
}
