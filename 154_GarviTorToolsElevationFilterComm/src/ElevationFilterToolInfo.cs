using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.VelnonorLicensing;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Tools.ElevationFilter.Common
{
    /// <summary>
    ///     Class to provide the licensing links for the elevation filtering toolkit.
    /// </summary>
    public class ElevationFilterToolInfo : ApplicationLicenceInfo
    {
        #region Read-Only Properties

        /// <inheritdoc />
        public override string ApplicationTitle => "GarviTor Elevation Filter Tool";

        /// <inheritdoc />
        public override Product WibuProduct => Product.ZebStreamElevationFilter;

        /// <inheritdoc />
        public override ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();

        #endregion
    }
}
