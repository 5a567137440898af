/*
 * Supplies the licensing details for the reference control registration tool: its title, Wibu
 * product identifier and Velnonor product description.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.RefControlReg.Common
{
	public class RefControlRegistrationToolInfo : ApplicationLicenceInfo
	{
		public override string ApplicationTitle { get { return "GarviTor Reference Control Registration Tool"; } }

		public override WibuLicensing.Product WibuProduct { get { return WibuLicensing.Product.REFERENCE_CONTROL_REGISTRATION_TOOL; } }

		public override VelnonorLicensing.ProductDescription VelnonorProductDescription { get { return VelnonorLicensing.GetLatestSceneProductDescription(); } }
	}
}
