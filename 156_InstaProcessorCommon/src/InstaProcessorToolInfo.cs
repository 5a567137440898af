/*
 * Supplies the licensing identity of the Insta image processor through ApplicationLicenceInfo
 * overrides: its display title, its Wibu product and the latest scene product description from
 * VelnonorLicenceDescriptions.
 */
#region Using Directives

using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;
using static GarviTor.Licensing.Utilities.VelnonorLicensing;

#endregion Using Directives

namespace InstaProcessor.Common;

public class InstaProcessorToolInfo : ApplicationLicenceInfo
{
    #region ApplicationLicenceInfo Overrides

    public override string ApplicationTitle => "Insta Image Processor";

    public override Product WibuProduct => Product.InstaImageProcessor;

    public override ProductDescription VelnonorProductDescription => VelnonorLicenceDescriptions.GetLatestSceneProductDescription();

    #endregion ApplicationLicenceInfo Overrides
}
