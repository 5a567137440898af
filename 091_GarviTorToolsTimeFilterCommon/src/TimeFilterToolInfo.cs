/*
 * Supplies the licence details that TimeFilterProcessor hands to its base class: a display title
 * and product identifiers for two licensing systems.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.TimeFilter.Common
{
    public class TimeFilterToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Time Filter Tool";

        public override WibuLicensing.Product WibuProduct => WibuLicensing.Product.TimeFilterTool;

        /// <summary>
        /// Expression-bodied, so the description is fetched anew on every read rather than stored.
        /// </summary>
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
