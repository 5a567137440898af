/*
 * Supplies the licence details for the colourise tool: its title, its Wibu product, and the latest
 * scene product description from VelnonorLicensing.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Tools.Colourise.Common {
	public class ColouriseToolInfo : ApplicationLicenceInfo {
		public override string ApplicationTitle => "GarviTor Colourise Tool";
		public override Product WibuProduct => Product.GarviTor_ColouriseTool;
		public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
	}
}
