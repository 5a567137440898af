using GarviTor.Licensing.Utilities;
namespace GarviTor.Tools.FloorFinder.Common;

/// <summary>
/// The information about the Export Floor Tool for licensing
/// </summary>
public class ExportFloorToolInfo : ApplicationLicenceInfo
{
    /// <summary>
    /// The title of the application
    /// </summary>
    public override string ApplicationTitle => "GarviTor Export Floor Tool";

    /// <summary>
    /// Licensing product identifiers for this tool; the Velnonor description is fetched on every
    /// property read rather than cached.
    /// </summary>
    public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.ConnectProPlus;
    public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
}
