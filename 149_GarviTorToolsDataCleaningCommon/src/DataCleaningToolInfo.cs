/*
 * Supplies fixed licensing details for the data cleaning tool: its title, its product entry in one
 * licensing scheme, and a product description from another scheme that is fetched again on every
 * read.
 */
using GarviTor.Licensing.Utilities;
using WibuLicensing = GarviTor.Licensing.Utilities.WibuLicensing;
using VelnonorLicensing = GarviTor.Licensing.Utilities.VelnonorLicensing;
namespace GarviTor.Tools.DataCleaning.Common;

public class DataCleaningToolInfo : ApplicationLicenceInfo
{
	public override string ApplicationTitle => "GarviTor Data Cleaning Tool";

	public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.DataCleaningTool;

	public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
}
