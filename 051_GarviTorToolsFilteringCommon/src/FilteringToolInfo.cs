/*
 * Supplies the filtering tools' licence details (title, Wibu product, Velnonor description) by
 * overriding ApplicationLicenceInfo members.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Tools.Filtering.Common
{
    public class FilteringToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Filtering Tools";

        public override Product WibuProduct => Product.GarviTorFilterTool;

        /// <summary>
        /// Expression-bodied, so each read calls GetLatestSceneProductDescription again rather than
        /// caching a result.
        /// </summary>
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
